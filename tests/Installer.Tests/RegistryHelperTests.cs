/*
 * RegistryHelper on Mono's registry: the uninstall entry, file types and exe path, the legacy
 * 32-bit entry and the .NET release check. Keys made here are deleted again.
 */
using System;
using System.IO;
using System.Linq;
using Installer.DataModels;
using Installer.Helpers;
using Microsoft.Win32;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Tests work on the registry directly, and each one ends by deleting the keys it found missing
    /// at the start.
    /// </summary>
    public class RegistryHelperTests
    {
        private const string Maker = "regmaker", App = "regapp";
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string Ndp = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";

        // The topmost missing key of each path: deleting it later removes what the test made there
        internal static string[] Missing(RegistryKey root, params string[] paths)
        {
            // Each path is split and its prefixes tried from shortest to longest; with SOFTWARE
            // present and regmaker absent, SOFTWARE\regmaker\regapp gives SOFTWARE\regmaker; a
            // path that fully exists gives null and is dropped, and Distinct keeps shared prefixes
            // from being listed twice.
            return paths.Select(p => p.Split('\\')).Select(parts => Enumerable.Range(1, parts.Length)
                .Select(i => string.Join(@"\", parts.Take(i)))
                .FirstOrDefault(k => root.OpenSubKey(k) == null)).Where(k => k != null).Distinct().ToArray();
        }

        /// <summary>
        /// Passing false lets a key that is already gone be skipped without throwing.
        /// </summary>
        internal static void Delete(RegistryKey root, string[] keys)
        {
            foreach (var key in keys)
            {
                root.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void WriteReadRemoveAndLegacy()
        {
            // The doubled braces give literal braces, so the key name ends in {old-regapp}.
            var legacyKey = $@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{{old-{App}}}";
            var arpKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\UFH\ARP";
            // Every key the test may create under HKLM is covered, including the ones
            // RegistryHelper.Write creates.
            var hklm = Missing(Registry.LocalMachine, Uninstall + @"\" + App, legacyKey, arpKey, $@"SOFTWARE\{Maker}\{App}");
            var hkcr = Missing(Registry.ClassesRoot, Maker + "." + App, ".regtestext");
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(legacyKey))
                {
                    key.SetValue("Publisher", Maker);
                    key.SetValue("DisplayName", App);
                }
                using (var key = Registry.LocalMachine.CreateSubKey(arpKey))
                {
                    // The ARP value's data names the legacy key, so the helper can link it to the
                    // legacy entry.
                    key.SetValue("regarp", new[] { $"{{old-{App}}}" }, RegistryValueKind.MultiString);
                }
                // Another application's data under the shared extension key
                using (var key = Registry.ClassesRoot.CreateSubKey(@".regtestext\OpenWithProgids"))
                {
                    key.SetValue("other.app", string.Empty);
                }

                // Before Write there is no current entry, but the legacy one is found along with
                // the ARP value that names it.
                var data = RegistryHelper.GetRegistryDataModel(Maker, App);
                Assert.False(data.IsInstalled);
                Assert.True(data.Legacy.IsInstalled);
                Assert.Equal(new[] { "regarp" }, data.Legacy.UfhArpValueNameList);

                // The folder path holds a space, so it must survive the round trip unchanged.
                var folder = Path.Combine(Path.GetTempPath(), "reg test", App);
                data.InstalledVersion = new Version(3, 1, 0);
                data.InstallerVersion = new Version(1, 0, 5);
                data.FrameworkVersion = new Version(4, 7, 2);
                data.InstallFolderPath = folder;
                data.UninstallerFolderPath = Path.GetTempPath();
                data.Extensions = new[] { ".regtestext" };
                data.HelpLink = data.URLInfoAbout = data.URLUpdateInfo = "http://127.0.0.1/";
                // Writing the new entry also removes the legacy uninstall key and its ARP value,
                // as the checks below show.
                RegistryHelper.Write(data);

                var written = RegistryHelper.GetRegistryDataModel(Maker, App);
                Assert.True(written.IsInstalled);
                Assert.Equal(new Version(3, 1, 0), written.InstalledVersion);
                Assert.Equal(new Version(1, 0, 5), written.InstallerVersion);
                Assert.Equal(new Version(4, 7, 2), written.FrameworkVersion);
                Assert.Equal(folder, written.InstallFolderPath);
                Assert.False(written.Legacy.IsInstalled);
                Assert.Null(Registry.LocalMachine.OpenSubKey(legacyKey));
                Assert.Empty(Registry.LocalMachine.OpenSubKey(arpKey).GetValueNames());
                // The extension key's default value becomes the ProgId, maker.app.
                Assert.Equal(Maker + "." + App, Registry.ClassesRoot.OpenSubKey(".regtestext").GetValue(""));

                // Remove works from the model's Extensions, so the list written before is set on
                // the model read back.
                written.Extensions = data.Extensions;
                RegistryHelper.Remove(written);

                var removed = RegistryHelper.GetRegistryDataModel(Maker, App);
                Assert.False(removed.IsInstalled);
                // After removal the stored install folder is gone, so the path read back differs
                // from the one written.
                Assert.NotEqual(folder, removed.InstallFolderPath);
                Assert.Null(Registry.ClassesRoot.OpenSubKey(".regtestext").GetValue(""));
                // Remove clears the extension's default value and the ProgId key but leaves
                // another application's OpenWithProgids entry alone.
                Assert.Equal(new[] { "other.app" }, Registry.ClassesRoot.OpenSubKey(@".regtestext\OpenWithProgids").GetValueNames());
                Assert.Null(Registry.ClassesRoot.OpenSubKey(Maker + "." + App));
            }
            finally
            {
                Delete(Registry.LocalMachine, hklm);
                Delete(Registry.ClassesRoot, hkcr);
            }
        }

        [Fact]
        public void NetFrameworkReleaseCheck()
        {
            var missing = Missing(Registry.LocalMachine, Ndp);
            object old;
            // Mono: the helper's path ends in '\', a handle of its own that sees only saved values,
            // so each write here closes its key first.
            using (var key = Registry.LocalMachine.CreateSubKey(Ndp))
            {
                old = key.GetValue("Release");
                // With this release value the helper must accept 4.6.1 and 4.7.2 but reject 4.8.
                key.SetValue("Release", 461808, RegistryValueKind.DWord);
            }
            try
            {
                Assert.True(RegistryHelper.IsNetFrameworkInstalled(new Version(4, 6, 1)));
                Assert.True(RegistryHelper.IsNetFrameworkInstalled(new Version(4, 7, 2)));
                Assert.False(RegistryHelper.IsNetFrameworkInstalled(new Version(4, 8)));
            }
            finally
            {
                // The previous Release value is put back, or the one written here is removed if
                // there was none; the keys the test created are deleted after that.
                using (var key = Registry.LocalMachine.CreateSubKey(Ndp))
                {
                    key.DeleteValue("Release", false);
                    if (old != null)
                    {
                        key.SetValue("Release", old, RegistryValueKind.DWord);
                    }
                }
                Delete(Registry.LocalMachine, missing);
            }
        }
    }
}
