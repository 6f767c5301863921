/* SKELETON */
using System;
using System.Collections.Generic;
using Installer.Enums;
using Installer.Interfaces;
namespace Installer.DataModels
{
    public class ExternalFileInfo
    {
        public ExternalFileInfo(ExternalFilesEnum id, IAppInstallInfo appInstallInfo, IVersionedDataUrl installerInfo, string tempFolderPath, string installFolderPath, string uninstallerFolderPath, bool isRepair) => throw new NotImplementedException();
        public ExternalFilesEnum Id { get; }
        public string SourceUrl { get; }
        public string DownloadFilePath { get; }
        public bool IsExtractable { get; }
        public string ExtractFolderPath { get; }
        public bool IsDownloaded { get; set; }
        public bool IsExtracted { get; set; }
        public List<string> FilesToInstall { get; } = new List<string>();
        public void InitFilesToInstall() => throw new NotImplementedException();
        public static string GetFilePath(string folderPath, ExternalFilesEnum id) => throw new NotImplementedException();
        public static string GetSourceUrl(ExternalFilesEnum id, IAppInstallInfo appInstallInfo, IVersionedDataUrl installerInfo, string uninstallerFolderPath, bool isRepair) => throw new NotImplementedException();
        public static ExternalFilesEnum GetNextFileId(ExternalFilesEnum id) => throw new NotImplementedException();
    }
}
