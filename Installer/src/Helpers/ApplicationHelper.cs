/*
 * What the installer knows about its own run: the command-line switches it was started with, the
 * product data registered in the container, its version, the folders it works in and the client
 * ids it reports. The temp and uninstaller folders are created when they are handed out.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Installer.DataModels;
using Unity;

namespace Installer.Helpers
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// The command-line switches, read once and compared case-insensitively
        /// </summary>
        public static class Startup
        {
            private static readonly string[] _args = Environment.GetCommandLineArgs().Skip(1).ToArray();

            private static bool HasSwitch(string name) => _args.Any(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase));

            public static bool IsUpdate => HasSwitch("/update");
            public static bool IsRepair => HasSwitch("/repair");
            public static bool IsUninstall => HasSwitch("/uninstall");
            public static bool IsModify => HasSwitch("/modify");
            public static bool IsSelfUpdated => HasSwitch("/selfupdated");
            public static bool IsLocalUrls => HasSwitch("/localurls");
        }

        public static class Data
        {
            public static InstallerCustomDataModel Custom => IoCContainer.Instance.Resolve<InstallerCustomDataModel>();

            public static InstallerSettingsDataModel Settings => IoCContainer.Instance.Resolve<InstallerSettingsDataModel>();

            public static Version InstallerVersion => Assembly.GetEntryAssembly()?.GetName().Version;

            public static string InstallerRunningPath => ProcessHelper.GetCurrentProcessPath();

            /// <summary>
            /// An offline build of the setup app carries the Data zip as a resource
            /// </summary>
            public static bool IsEmbeddedInstaller => ResourceHelper.TryGetEmbeddedResourceLength(ResourceHelper.DataZipResourceName, out _);

            public static string TempFolderPath => CreateFolder(Path.Combine(Path.GetTempPath(), Custom.ApplicationName + " Setup"));

            public static string UninstallerFolderPath => CreateFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                Custom.ManufacturerName, Custom.ApplicationName, "Setup"));

            /// <summary>
            /// Where the installed application keeps its user data
            /// </summary>
            public static string AppDataFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Custom.ApplicationName);

            /// <summary>
            /// The id made by the method the user's saved data was made with
            /// </summary>
            public static string ClientId => SettingsHelper.Instance.UserHwIdGenerationMethod.GetHardwareID();

            /// <summary>
            /// The id made by the latest method
            /// </summary>
            public static string InstallerClientId => SettingsHelper.Instance.GetLatestHwIdGenerationMethod().GetHardwareID();

            private static string CreateFolder(string path)
            {
                Directory.CreateDirectory(path);

                return path;
            }
        }

        /// <summary>
        /// Parses a version, null for an empty or unparsable text
        /// </summary>
        public static Version GetVersion(string version)
        {
            return Version.TryParse(version, out var result) ? result : null;
        }
    }
}
