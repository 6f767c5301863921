/*
 * Installs the plugins that ship with the application for Adobe host apps. Each *.zxp package in
 * the Plugins folder beside the app exe is the plugin for one host app, named by its file name. A
 * zxp is a zip: it is extracted into a folder of its own under the per-user CEP extensions folder,
 * and that folder is recorded per host app with RegistryHelper's custom plugin paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Installer.Helpers;
using Installer.Interfaces;

namespace Installer.Plugins
{
    public class PluginService : IPluginService
    {
        private class Plugin : IPlugin
        {
            public string Name => Path.GetFileNameWithoutExtension(FilePath);
            public string FilePath { get; set; }
        }

        private readonly string _manufacturerName;
        private readonly string _appName;

        /// <summary>
        /// The host apps load the extensions found in this per-user folder
        /// </summary>
        private static string ExtensionsFolderPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Adobe", "CEP", "extensions");

        public PluginService(string manufacturerName, string appName)
        {
            _manufacturerName = manufacturerName;
            _appName = appName;
        }

        public IEnumerable<IPlugin> GetPluginCollection()
        {
            return GetPlugins(RegistryHelper.GetRegistryDataModel(_manufacturerName, _appName).GetInstalledExePath());
        }

        public void InstallPlugins(string appExePath)
        {
            foreach (var plugin in GetPlugins(appExePath))
            {
                var folderPath = Path.Combine(ExtensionsFolderPath, _appName + "." + plugin.Name);
                // ExtractToDirectory overwrites nothing, so an earlier copy goes first
                FileSystemHelper.RemoveDirectory(folderPath);
                ZipFile.ExtractToDirectory(plugin.FilePath, folderPath);
                RegistryHelper.SetCustomPluginPath(_manufacturerName, _appName, plugin.Name, folderPath);
            }
        }

        public void UninstallPlugins(string appExePath)
        {
            // The install folder with the zxp files is deleted before this runs, so the host apps
            // are read from the names of the extracted folders; only recorded folders are deleted.
            if (!Directory.Exists(ExtensionsFolderPath))
            {
                return;
            }
            foreach (var folderPath in Directory.GetDirectories(ExtensionsFolderPath, _appName + ".*"))
            {
                var name = Path.GetFileName(folderPath).Substring(_appName.Length + 1);
                FileSystemHelper.RemoveDirectory(RegistryHelper.GetCustomPluginPath(_manufacturerName, _appName, name));
                RegistryHelper.RemoveCustomPluginPath(_manufacturerName, _appName, name);
            }
        }

        private static IEnumerable<Plugin> GetPlugins(string appExePath)
        {
            var folderPath = Path.Combine(Path.GetDirectoryName(appExePath), "Plugins");
            return Directory.Exists(folderPath)
                ? Directory.GetFiles(folderPath, "*.zxp").Select(f => new Plugin { FilePath = f }).ToList()
                : new List<Plugin>();
        }
    }
}
