/* SKELETON */
using System;
using Installer.Interfaces;
namespace Installer.DataModels
{
    public class InstallerInfo : IVersionedDataUrl
    {
        public string Version { get; set; }
        public string Url { get; set; }
        public Version GetVersion() => throw new NotImplementedException();
        public bool IsValid() => throw new NotImplementedException();
        public void AppendFolderPathToAllUrls(string folderPath) => throw new NotImplementedException();
    }
}
