/*
 * PluginService: a zxp beside the installed app is listed, extracted and recorded, then removed
 * after the install folder is gone, as in the uninstall.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Installer.Helpers;
using Installer.Plugins;
using Microsoft.Win32;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The test writes to the real AppData folder and HKLM, and the finally undoes only what it
    /// created.
    /// </summary>
    public class PluginServiceTests
    {
        [Fact]
        public void InstallAndUninstallPlugins()
        {
            const string maker = "plugmaker", app = "plugapp";
            var appFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var appExePath = Path.Combine(appFolder, app + ".exe");
            // Whether the Adobe folder existed beforehand decides how much the finally deletes.
            var adobe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Adobe");
            var adobeExisted = Directory.Exists(adobe);
            // The extension folder is named <app>.<plugin name> under Adobe/CEP/extensions.
            var extension = Path.Combine(adobe, "CEP", "extensions", app + ".host");
            // The topmost registry keys missing now are noted so the finally deletes just those.
            var missing = RegistryHelperTests.Missing(Registry.LocalMachine, $@"SOFTWARE\{maker}\{app}");
            try
            {
                var content = Path.Combine(appFolder, "content");
                Directory.CreateDirectory(Path.Combine(content, "CSXS"));
                File.WriteAllText(Path.Combine(content, "CSXS", "manifest.xml"), "<ExtensionManifest />");
                Directory.CreateDirectory(Path.Combine(appFolder, "Plugins"));
                // The zxp is a zip of a folder holding CSXS/manifest.xml, and the plugin is listed
                // under its file name without extension, "host".
                ZipFile.CreateFromDirectory(content, Path.Combine(appFolder, "Plugins", "host.zxp"));
                // As RegistryHelper.Write stores it
                using (var key = Registry.LocalMachine.CreateSubKey($@"SOFTWARE\{maker}\{app}"))
                {
                    key.SetValue("ApplicationPath", $"\"{appExePath}\"");
                }

                var service = new PluginService(maker, app);
                Assert.Equal(new[] { "host" }, service.GetPluginCollection().Select(p => p.Name));

                // Installing extracts the zxp into the extension folder and records that folder in
                // the registry under the plugin's name.
                service.InstallPlugins(appExePath);
                Assert.True(File.Exists(Path.Combine(extension, "CSXS", "manifest.xml")));
                Assert.Equal(extension, RegistryHelper.GetCustomPluginPath(maker, app, "host"));

                // The app folder, zxp included, is deleted before uninstalling, and
                // UninstallPlugins must still remove the extension.
                Directory.Delete(appFolder, true);
                service.UninstallPlugins(appExePath);
                Assert.False(Directory.Exists(extension));
                // Once the plugin is no longer recorded, GetCustomPluginPath returns an empty
                // string, not null.
                Assert.Equal(string.Empty, RegistryHelper.GetCustomPluginPath(maker, app, "host"));
            }
            finally
            {
                RegistryHelperTests.Delete(Registry.LocalMachine, missing);
                // If Adobe existed before, only the extension folder is deleted; otherwise the
                // whole Adobe folder the test made goes.
                foreach (var folder in new[] { appFolder, adobeExisted ? extension : adobe }.Where(Directory.Exists))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
