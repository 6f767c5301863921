/*
 * Keeps the application's machine-wide registry entries: the uninstall entry, file-type
 * associations, the stored exe path and per-host plugin paths. GetRegistryDataModel reads the
 * current state. It takes the matching uninstall entry whose key name ends with the app name as
 * the current install, and puts every other matching uninstall entry and its UFH\ARP value into a
 * legacy list. Write and Remove act on that model, and both finish by deleting the legacy items.
 * All key access goes through GetRegKey, which opens the 64-bit view, while the .NET release check
 * reads the 32-bit view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Installer.DataModels;
using Installer.Enums;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace Installer.Helpers
{
    public static class RegistryHelper
    {
        // Notifies the Windows Shell that file associations have changed.
        // This tells Windows Explorer to refresh its icons and file handler associations.
        // SHCNE_ASSOCCHANGED: Indicates a change in file associations.
        // SHCNF_FLUSH: Ensures the change is processed immediately.
        // IntPtr.Zero is used for dwItem1 and dwItem2 to notify about changes in all items.
        [DllImport("shell32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Both uninstall paths are opened through the 64-bit view, so the explicit WOW6432Node
        /// path reaches entries written by 32-bit installers; a match there is only ever queued as
        /// legacy.
        /// </summary>
        const string Uninstall32KeyName = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
        const string Uninstall64KeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Holds values whose data is a string list; GetUfhArpValueName matches those lists against
        /// uninstall key names, and RemoveLegacy deletes the matched values.
        /// </summary>
        const string UfhArpKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\UFH\ARP";
        /// <summary>
        /// Read through the 32-bit view in IsNetFrameworkInstalled; its Release value is mapped to
        /// a version by GetFrameworkVersion.
        /// </summary>
        const string Framework45PlusKeyName = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";

        /// <summary>
        /// Minimum Release values per version; GetFrameworkVersion tests them from highest to
        /// lowest, so the order of its checks decides the result.
        /// </summary>
        const int FrameworkReleaseKey48 = 528040;
        const int FrameworkReleaseKey472 = 461808;
        const int FrameworkReleaseKey471 = 461308;
        const int FrameworkReleaseKey47 = 460798;
        const int FrameworkReleaseKey462 = 394802;
        const int FrameworkReleaseKey461 = 394254;
        const int FrameworkReleaseKey46 = 393295;
        const int FrameworkReleaseKey452 = 379893;
        const int FrameworkReleaseKey451 = 378675;
        const int FrameworkReleaseKey45 = 378389;

        private static string GetProgId(string manufacturerName, string appName)
        {
            // The names are joined with a dot and all spaces are removed, e.g. "My Company" and
            // "Photo Editor" give "MyCompany.PhotoEditor"; the same id names the HKCR class key
            // and is the default value of each extension key.
            return (manufacturerName + "." + appName).Replace(" ", "");
        }

        private static void SetValue(RegistryRootEnum root, string subKey, params KeyValuePair<string, string>[] values)
        {
            // Opens with create, so missing parent keys are made; called with no values it only
            // ensures the key exists, as SetAssociations does for the ProgId key.
            var regKey = GetRegKey(root, subKey, true);
            foreach (var value in values)
            {
                regKey.SetValue(value.Key, value.Value);
            }
            regKey?.Close();
        }

        private static string GetValue(RegistryRootEnum root, string subKey, string name)
        {
            var regKey = GetRegKey(root, subKey);
            var value = regKey?.GetValue(name);
            regKey?.Close();

            // Non-string data such as a DWORD, a missing key and a missing value all come back as
            // an empty string, never null.
            return value is string ? value.ToString() : string.Empty;
        }

        private static void UpdateValue(RegistryRootEnum root, string subKey, params KeyValuePair<string, string>[] values)
        {
            // Unlike SetValue this only opens an existing key, so nothing is written when the key
            // is absent.
            var regKey = GetRegKey(root, subKey);
            foreach (var value in values)
            {
                regKey?.SetValue(value.Key, value.Value);
            }
            regKey?.Close();
        }

        private static void DeleteSubkeyTree(RegistryRootEnum root, string subKey)
        {
            // Existence is checked first because DeleteSubKeyTree throws when the subkey is
            // absent; this lets the remove paths run when some entries are already gone. The
            // delete goes through the same 64-bit view as the check.
            var regKey = GetRegKey(root, subKey);
            if (regKey != null)
            {
                regKey.Close();
                switch (root)
                {
                    case RegistryRootEnum.HKCU:
                        RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).DeleteSubKeyTree(subKey);
                        break;
                    case RegistryRootEnum.HKCC:
                        RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, RegistryView.Registry64).DeleteSubKeyTree(subKey);
                        break;
                    case RegistryRootEnum.HKCR:
                        RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64).DeleteSubKeyTree(subKey);
                        break;
                    case RegistryRootEnum.HKLM:
                        RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).DeleteSubKeyTree(subKey);
                        break;
                    case RegistryRootEnum.HKU:
                        RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64).DeleteSubKeyTree(subKey);
                        break;
                    default:
                        return;
                }
            }
        }

        private static void RemoveValue(RegistryRootEnum root, string subKey, string value)
        {
            RegistryKey regKey = GetRegKey(root, subKey);
            // The value is deleted only when present, since DeleteValue throws for a missing name;
            // a missing key yields null, and the comparison with true skips it.
            if (regKey?.GetValueNames().Contains(value) == true)
            {
                regKey.DeleteValue(value);
            }
            regKey?.Close();
        }

        private static RegistryKey GetRegKey(RegistryRootEnum root, string subKey, bool forCreate = false)
        {
            RegistryKey regKey = null;
            switch (root)
            {
                case RegistryRootEnum.HKCR:
                    // Every hive is opened in the 64-bit view so a 32-bit process is not
                    // redirected to WOW6432Node paths.
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);
                    break;
                case RegistryRootEnum.HKCC:
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, RegistryView.Registry64);
                    break;
                case RegistryRootEnum.HKCU:
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    break;
                case RegistryRootEnum.HKLM:
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                    break;
                case RegistryRootEnum.HKU:
                    regKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64);
                    break;
            }
            // Both branches ask for a writable handle; OpenSubKey returns null for a missing path,
            // while CreateSubKey builds the whole path.
            regKey = forCreate ? regKey?.CreateSubKey(subKey, true) : regKey?.OpenSubKey(subKey, true);
            return regKey;
        }

        private static string GetSubKeyName(RegistryRootEnum root, RegistryKey registryKey)
        {
            RegistryKey rootKey = null;
            switch (root)
            {
                case RegistryRootEnum.HKCR:
                    rootKey = Registry.ClassesRoot;
                    break;
                case RegistryRootEnum.HKCC:
                    rootKey = Registry.CurrentConfig;
                    break;
                case RegistryRootEnum.HKCU:
                    rootKey = Registry.CurrentUser;
                    break;
                case RegistryRootEnum.HKLM:
                    rootKey = Registry.LocalMachine;
                    break;
                case RegistryRootEnum.HKU:
                    rootKey = Registry.Users;
                    break;
            }

            // Key names include the hive, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\...\Uninstall\X;
            // removing "HKEY_LOCAL_MACHINE\" leaves the relative path DeleteSubkeyTree expects,
            // and names under another root are returned unchanged.
            var rootKeyName = rootKey?.Name + @"\";
            return !registryKey.Name.StartsWith(rootKeyName) ? registryKey.Name : registryKey.Name.Substring(rootKeyName.Length);
        }

        private static RegistryKey GetUninstallKey(string uninstallKeyName, string manufacturerName, string appName, bool isWritable = false)
        {
            // Stops at the first matching entry and returns null when none matches.
            return GetUninstallKeyList(uninstallKeyName, manufacturerName, appName, isWritable, true).FirstOrDefault();
        }

        private static List<RegistryKey> GetUninstallKeyList(string uninstallKeyName, string manufacturerName, string appName, bool isWritable = false, bool onlyFirst = false)
        {
            var uninstallKeyList = new List<RegistryKey>();
            RegistryKey uninstallKey = GetRegKey(RegistryRootEnum.HKLM, uninstallKeyName);
            if (uninstallKey == null)
            {
                return uninstallKeyList;
            }

            // Each subkey is one installed product; a match needs Publisher and DisplayName to
            // equal the given names exactly, case included.
            var appKeyNameList = uninstallKey.GetSubKeyNames();

            foreach (var appKeyName in appKeyNameList)
            {
                var uninstallSubKey = uninstallKey.OpenSubKey(appKeyName);
                if (uninstallSubKey == null)
                {
                    continue;
                }

                var publisher = uninstallSubKey.GetValue("Publisher")?.ToString();
                var displayName = uninstallSubKey.GetValue("DisplayName")?.ToString();
                uninstallSubKey.Close();
                if (!string.IsNullOrEmpty(publisher) &&
                    !string.IsNullOrEmpty(displayName) &&
                    publisher == manufacturerName &&
                    displayName == appName)
                {
                    // The first open is read-only and closed, so the key is reopened with the
                    // requested access and that handle is the one returned.
                    uninstallSubKey = uninstallKey.OpenSubKey(appKeyName, isWritable); // for writable
                    uninstallKeyList.Add(uninstallSubKey);
                    if (onlyFirst)
                    {
                        break;
                    }
                }
            }
            uninstallKey.Close();
            return uninstallKeyList;
        }

        private static string GetUfhArpValueName(string uninstallKeyNodeName)
        {
            using (RegistryKey ufhArpKey = GetRegKey(RegistryRootEnum.HKLM, UfhArpKeyName))
            {
                if (ufhArpKey == null)
                {
                    return null;
                }

                var arpValueNames = ufhArpKey.GetValueNames();

                foreach (var arpValueName in arpValueNames)
                {
                    // Only string-list values count; a value matches when the uninstall key name ends
                    // with any of its entries, and the first matching value name is returned.
                    if (ufhArpKey.GetValue(arpValueName) is string[] associations &&
                        associations.Any(h => uninstallKeyNodeName.EndsWith(h)))
                    {
                        return arpValueName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Sets the file type associations
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <param name="appExePath">Path to the exe file</param>
        /// <param name="extensions">Extensions like <c>.png</c></param>
        /// <remarks>
        /// [HKCR] => [progId] => [.ext]
        /// </remarks>
        private static void SetAssociations(string manufacturerName, string appName, string appExePath, params string[] extensions)
        {
            // Get the ProgId
            var progId = GetProgId(manufacturerName, appName);

            SetValue(RegistryRootEnum.HKCR, progId);
            SetValue(RegistryRootEnum.HKCR, progId + @"\DefaultIcon", new KeyValuePair<string, string>(string.Empty, $"{appExePath}, 0"));
            // The icon is index 0 of the exe, and the open command passes the clicked file as a
            // quoted %1 so a path with spaces stays one argument.
            SetValue(RegistryRootEnum.HKCR, progId + @"\shell\open\command", new KeyValuePair<string, string>(string.Empty, $"\"{appExePath}\" \"%1\""));

            // Create set of file type associations with the ProgId
            foreach (var extension in extensions)
            {
                // Each extension key's default value is set to the ProgId, replacing whatever
                // handler it named before.
                SetValue(RegistryRootEnum.HKCR, extension, new KeyValuePair<string, string>(string.Empty, progId));
            }

            // Notify the shell about the changes
            SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Removes the file type associations that were previously set as <see cref="SetAssociations"/>
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <param name="extensions">Extensions like <c>.png</c></param>
        private static void RemoveAssociations(string manufacturerName, string appName, params string[] extensions)
        {
            // Get the ProgId
            var progId = GetProgId(manufacturerName, appName);

            // The ProgId tree goes with its icon and command; of each extension key only the default
            // value SetAssociations wrote is removed, while it still names this ProgId, so other
            // handlers' subkeys and values stay.
            DeleteSubkeyTree(RegistryRootEnum.HKCR, progId);

            // Delete the set of file type associations with the ProgId
            foreach (var extension in extensions)
            {
                if (GetValue(RegistryRootEnum.HKCR, extension, string.Empty) == progId)
                {
                    RemoveValue(RegistryRootEnum.HKCR, extension, string.Empty);
                }
            }

            // Notify the shell about the changes
            SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Sets the path to the application
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <param name="pathToExe">Path to the app exe file</param>
        private static void SetApplicationPath(string manufacturerName, string appName, string pathToExe)
        {
            // Stored in quotes; GetApplicationPath strips them again, and GetRegistryDataModel
            // derives the install folder from this value.
            var subKey = $@"SOFTWARE\{manufacturerName}\{appName}";

            SetValue(RegistryRootEnum.HKLM, subKey, new KeyValuePair<string, string>("ApplicationPath", $"\"{pathToExe}\""));
        }

        /// <summary>
        /// Gets the path of the application exe
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <returns>Path to the application</returns>
        private static string GetApplicationPath(string manufacturerName, string appName)
        {
            var subKey = $@"SOFTWARE\{manufacturerName}\{appName}";
            var res = GetValue(RegistryRootEnum.HKLM, subKey, "ApplicationPath");
            // e.g. a stored "\"C:\Apps\X\app.exe\"" comes back as C:\Apps\X\app.exe; a missing
            // value gives an empty string.
            return !string.IsNullOrEmpty(res) ? res.Trim('\"') : string.Empty;
        }

        /// <summary>
        /// Removes the path of the application exe
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        private static void RemoveApplicationPath(string manufacturerName, string appName)
        {
            var subKey = $@"SOFTWARE\{manufacturerName}\{appName}";

            // Remove the registry value
            RemoveValue(RegistryRootEnum.HKLM, subKey, "ApplicationPath");
        }

        /// <summary>
        /// Sets the path to the custom plugin for the given app
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <param name="adobeAppName">App Name</param>
        /// <param name="pathToPlugin">Path to the zxp plugin file</param>
        public static void SetCustomPluginPath(string manufacturerName, string appName, string adobeAppName, string pathToPlugin)
        {
            var subKey = $@"SOFTWARE\{manufacturerName}\{appName}";

            // Each host app gets its own value under the same product key, named by the third
            // argument, so several plugin paths can coexist.
            SetValue(RegistryRootEnum.HKLM, subKey, new KeyValuePair<string, string>(adobeAppName, pathToPlugin));
        }

        /// <summary>
        /// Gets the path to the extracted plugin files
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <param name="adobeAppName">App Name</param>
        /// <returns></returns>
        public static string GetCustomPluginPath(string manufacturerName, string appName, string adobeAppName)
        {
            var subKey = $@"SOFTWARE\{manufacturerName}\{appName}";
            var res = GetValue(RegistryRootEnum.HKLM, subKey, adobeAppName);
            // Whitespace-only paths are turned into empty strings, so callers need only an empty
            // check.
            return !string.IsNullOrWhiteSpace(res) ? res : string.Empty;
        }

        /// <summary>
        /// Removes the path to the custom plugin for the given app
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <param name="adobeAppName">App Name</param>
        public static void RemoveCustomPluginPath(string manufacturerName, string appName, string adobeAppName)
        {
            var subKey = $@"SOFTWARE\{manufacturerName}\{appName}";
            // Remove the registry value
            RemoveValue(RegistryRootEnum.HKLM, subKey, adobeAppName);
        }

        /// <summary>
        /// Checks if the .NET Framework is installed
        /// </summary>
        /// <param name="version">.NET Framework version</param>
        /// <returns><c>True</c> if the .NET Framework is installed, else <c>False</c></returns>
        public static bool IsNetFrameworkInstalled(Version version)
        {
            int releaseKey;
            // Uses the 32-bit view, unlike GetRegKey; a missing key or Release value gives 0,
            // which maps to version 0.0 and fails any real version check.
            using (var ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(Framework45PlusKeyName))
            {
                // The Release data is cast straight to int, so it must be stored as a DWORD.
                releaseKey = (int)(ndpKey?.GetValue("Release") ?? 0);
            }

            var installedFrameworkVersion = GetFrameworkVersion(releaseKey);
            // e.g. asking for 4.6.1 when Release is 461808 maps to 4.7.2, so the result is true.
            return installedFrameworkVersion >= version;
        }

        /// <summary>
        /// Gets the .NET Framework version by it's releaseKey
        /// </summary>
        ///  <remarks>https://docs.microsoft.com/en-us/dotnet/framework/migration-guide/how-to-determine-which-versions-are-installed#order-your-checks-by-release-number</remarks>
        /// <param name="releaseKey">Release key</param>
        /// <returns>.NET Framework version</returns>
        private static Version GetFrameworkVersion(int releaseKey)
        {
            // The first threshold reached is the newest installed version: 461310 fails the 4.8
            // and 4.7.2 thresholds, passes 461308 and gives 4.7.1.
            if (releaseKey >= FrameworkReleaseKey48)
            {
                return new Version("4.8.0.0");
            }
            if (releaseKey >= FrameworkReleaseKey472)
            {
                return new Version("4.7.2.0");
            }
            if (releaseKey >= FrameworkReleaseKey471)
            {
                return new Version("4.7.1.0");
            }

            if (releaseKey >= FrameworkReleaseKey47)
            {
                return new Version("4.7.0.0");
            }

            if (releaseKey >= FrameworkReleaseKey462)
            {
                return new Version("4.6.2.0");
            }

            if (releaseKey >= FrameworkReleaseKey461)
            {
                return new Version("4.6.1.0");
            }

            if (releaseKey >= FrameworkReleaseKey46)
            {
                return new Version("4.6.0.0");
            }

            if (releaseKey >= FrameworkReleaseKey452)
            {
                return new Version("4.5.2.0");
            }

            if (releaseKey >= FrameworkReleaseKey451)
            {
                return new Version("4.5.1.0");
            }

            if (releaseKey >= FrameworkReleaseKey45)
            {
                return new Version("4.5.0.0");
            }

            // Any value below every threshold, 0 included, gives the empty Version 0.0.
            return new Version();
        }

        /// <summary>
        /// Gets registry data model
        /// </summary>
        /// <param name="manufacturerName">Manufacturer Name</param>
        /// <param name="appName">Product Name</param>
        /// <returns>Registry data model</returns>
        public static RegistryDataModel GetRegistryDataModel(string manufacturerName, string appName)
        {
            // Get ApplicationPath
            var appPath = GetApplicationPath(manufacturerName, appName);
            // Set defaults
            string installFolderPath;
            // Without a stored ApplicationPath the default Program Files\manufacturer\app folder
            // is used; otherwise the folder that holds the stored exe.
            if (string.IsNullOrEmpty(appPath))
            {
                // Default installation folder
                installFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), manufacturerName, appName);
            }
            else
            {
                // Installation folder
                installFolderPath = Path.GetDirectoryName(appPath);
            }

            var isInstalled = false;
            Version installedVersion = null, installerVersion = null, frameworkVersion = null;
            var isEmbeddedInstaller = false;

            RegistryKey uninstallKey = null;
            RegistryLegacyDataModel regLegacyData = new RegistryLegacyDataModel();

            // A matching 32-bit entry is never taken as the current install; it and its UFH\ARP
            // value are only queued for deletion.
            var _32BitKey = GetUninstallKey(Uninstall32KeyName, manufacturerName, appName);
            if (_32BitKey != null)
            {
                regLegacyData.UninstallSubKeyNameList.Add(GetSubKeyName(RegistryRootEnum.HKLM, _32BitKey));

                var ufhArpValueName = GetUfhArpValueName(_32BitKey.Name);
                if (!string.IsNullOrEmpty(ufhArpValueName))
                {
                    regLegacyData.UfhArpValueNameList.Add(ufhArpValueName);
                }
                _32BitKey.Close();
            }

            // Every matching 64-bit entry is kept, not just the first, and each is opened
            // writable.
            var _64BitKeyList = GetUninstallKeyList(Uninstall64KeyName, manufacturerName, appName, true);

            foreach (var _64BitKey in _64BitKeyList)
            {
                // Write names its entry Uninstall\{ApplicationName}, so a matching entry whose key
                // name does not end with the app name, such as one keyed by an id, is queued as
                // legacy.
                if (!_64BitKey.Name.EndsWith(appName))
                {
                    regLegacyData.UninstallSubKeyNameList.Add(GetSubKeyName(RegistryRootEnum.HKLM, _64BitKey));

                    var ufhArpValueName = GetUfhArpValueName(_64BitKey.Name);
                    if (!string.IsNullOrEmpty(ufhArpValueName))
                    {
                        regLegacyData.UfhArpValueNameList.Add(ufhArpValueName);
                    }
                    _64BitKey.Close();
                    continue;
                }

                // If several keys end with the app name, the last one enumerated becomes the
                // current install.
                isInstalled = true;
                installedVersion = ApplicationHelper.GetVersion(_64BitKey.GetValue("DisplayVersion")?.ToString());
                uninstallKey = _64BitKey;
            }

            frameworkVersion = ApplicationHelper.GetVersion(uninstallKey?.GetValue("FrameworkVersion")?.ToString());
            installerVersion = ApplicationHelper.GetVersion(uninstallKey?.GetValue("InstallerVersion")?.ToString());
            // EmbeddedInstaller is read back as the DWORD that Write stores as 1 or 0; any
            // positive value counts as true.
            isEmbeddedInstaller = (uninstallKey?.GetValue("EmbeddedInstaller") != null && (int)uninstallKey?.GetValue("EmbeddedInstaller") > 0);

            return new RegistryDataModel
            {
                ManufacturerName = manufacturerName,
                ApplicationName = appName,
                IsInstalled = isInstalled,
                InstalledVersion = installedVersion,
                InstallerVersion = installerVersion,
                IsEmbeddedInstaller = isEmbeddedInstaller,
                FrameworkVersion = frameworkVersion,
                InstallFolderPath = installFolderPath,
                UninstallKey = uninstallKey,
                Legacy = regLegacyData,
            };
        }

        private static void RemoveLegacy(RegistryLegacyDataModel data)
        {
            // These paths are relative to HKLM, as GetSubKeyName produced them; keys that are
            // already gone are skipped by DeleteSubkeyTree.
            foreach (var uninstallSubKeyName in data.UninstallSubKeyNameList)
            {
                DeleteSubkeyTree(RegistryRootEnum.HKLM, uninstallSubKeyName);
            }

            var ufhArpKey = GetRegKey(RegistryRootEnum.HKLM, UfhArpKeyName);
            if (ufhArpKey == null)
            {
                return;
            }
            // The names come from a scan of this same key when the model was built; two legacy
            // entries can name the same value, so one already deleted is skipped.
            foreach (var ufhArpValueName in data.UfhArpValueNameList)
            {
                ufhArpKey.DeleteValue(ufhArpValueName, false);
            }
            ufhArpKey.Close();
        }

        /// <summary>
        /// Writes registry data
        /// </summary>
        /// <param name="data">Registry data model</param>
        public static void Write(RegistryDataModel data)
        {
            // For date purpose
            var now = DateTime.UtcNow;

            // Registry uninstall key
            var uninstallKeyName = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{data.ApplicationName}";

            // Registry values
            var installDate = now.ToString("yyyyMMddHHmmss");
            // Stored as a DWORD and read back in GetRegistryDataModel as an int above zero.
            var embeddedInstaller = data.IsEmbeddedInstaller ? 1 : 0;
            // Windows runs UninstallString from Programs and Features, so the uninstaller must sit
            // as Installer.exe in UninstallerFolderPath.
            var uninstallerExecutablePath = Path.Combine(data.UninstallerFolderPath, "Installer.exe");
            var uninstallString = $"\"{uninstallerExecutablePath}\" /modify";
            var displayIcon = $@"{uninstallerExecutablePath},0";

            // Create the registry key for reading, writing and enumeration
            var regKey = GetRegKey(RegistryRootEnum.HKLM, uninstallKeyName, true);

            // Set values
            // Icon
            regKey.SetValue("DisplayIcon", displayIcon);
            // Basic info
            regKey.SetValue("DisplayName", data.ApplicationName);
            // Publisher and DisplayName are the pair GetUninstallKeyList matches on; changing
            // either here stops this entry from being found later.
            regKey.SetValue("Publisher", data.ManufacturerName);
            // InstalledVersion, InstallerVersion and FrameworkVersion need to be non-null here,
            // since ToString is called on each.
            regKey.SetValue("DisplayVersion", data.InstalledVersion.ToString());
            regKey.SetValue("BundleVersion", data.InstalledVersion.ToString());
            regKey.SetValue("InstallerVersion", data.InstallerVersion.ToString());
            regKey.SetValue("EmbeddedInstaller", embeddedInstaller, RegistryValueKind.DWord);
            regKey.SetValue("FrameworkVersion", data.FrameworkVersion.ToString());
            // The size is divided by 1024 before storing, e.g. 2097152 is stored as 2048.
            regKey.SetValue("EstimatedSize", data.EstimatedSize / 1024, RegistryValueKind.DWord);
            regKey.SetValue("InstallLocation", data.InstallFolderPath);
            // Uninstall
            regKey.SetValue("UninstallString", uninstallString);
            // Home page
            regKey.SetValue("HelpLink", data.HelpLink);
            // Support link
            regKey.SetValue("URLInfoAbout", data.URLInfoAbout);
            regKey.SetValue("URLUpdateInfo", data.URLUpdateInfo);
            // Privileges
            regKey.SetValue("NoRepair", 0, RegistryValueKind.DWord);
            // InstallDate
            regKey.SetValue("InstallDate", installDate);
            // Close the key
            regKey.Close();

            // This one path feeds both the association command and the stored ApplicationPath.
            var pathToExecutable = data.GetInstalledExePath();

            SetAssociations(data.ManufacturerName, data.ApplicationName, pathToExecutable, data.Extensions);

            // Application path used for uninstall
            SetApplicationPath(data.ManufacturerName, data.ApplicationName, pathToExecutable);

            // Legacy cleanup runs after the new entry is written; the list holds only other
            // entries, because 64-bit names ending with the app name are excluded and 32-bit ones
            // sit under WOW6432Node.
            RemoveLegacy(data.Legacy);
        }

        /// <summary>
        /// Removes registry data
        /// </summary>
        /// <param name="data">Registry data model</param>
        public static void Remove(RegistryDataModel data)
        {
            // The uninstall entry is deleted only when one was found, while associations,
            // ApplicationPath and legacy items are removed in every case.
            if (data.IsInstalled)
            {
                // Delete uninstall information
                var uninstallKeyName = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{data.ApplicationName}";
                DeleteSubkeyTree(RegistryRootEnum.HKLM, uninstallKeyName);
            }

            RemoveAssociations(data.ManufacturerName, data.ApplicationName, data.Extensions);
            RemoveApplicationPath(data.ManufacturerName, data.ApplicationName);

            RemoveLegacy(data.Legacy);
        }
    }
}
