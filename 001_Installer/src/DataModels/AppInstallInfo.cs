/* SKELETON */
using System;
using Installer.Interfaces;
namespace Installer.DataModels
{
    public class AppInstallInfo : IAppInstallInfo
    {
        public string Version { get; set; }
        public string FrameworkVersion { get; set; }
        public string InstallerInfoUrl { get; set; }
        public string FrameworkUrl { get; set; }
        public string RedistributablesUrl { get; set; }
        public string DataUrl { get; set; }
        public string Url => DataUrl;
        public Version GetVersion() => throw new NotImplementedException();
        public Version GetFrameworkVersion() => throw new NotImplementedException();
        public bool IsValid() => throw new NotImplementedException();
        public void AppendFolderPathToAllUrls(string folderPath) => throw new NotImplementedException();
    }
}
