/*
 * The application's registry state as RegistryHelper reads and writes it: whether and where it is
 * installed, its versions, the uninstall entry and the legacy entries to clean up.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Installer.DataModels
{
    public class RegistryDataModel
    {
        public string ManufacturerName { get; set; }
        public string ApplicationName { get; set; }
        public bool IsInstalled { get; set; }
        public Version InstalledVersion { get; set; }
        public Version InstallerVersion { get; set; }
        public bool IsEmbeddedInstaller { get; set; }
        public Version FrameworkVersion { get; set; }
        public string InstallFolderPath { get; set; }
        public RegistryKey UninstallKey { get; set; }
        public RegistryLegacyDataModel Legacy { get; set; }
        public string UninstallerFolderPath { get; set; }
        public long EstimatedSize { get; set; }
        public string HelpLink { get; set; }
        public string URLInfoAbout { get; set; }
        public string URLUpdateInfo { get; set; }
        public string[] Extensions { get; set; }

        public string GetInstalledExePath()
        {
            return Path.Combine(InstallFolderPath, ApplicationName + ".exe");
        }
    }
}
