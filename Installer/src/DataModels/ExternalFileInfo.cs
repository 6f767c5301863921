/*
 * One file of the install sequence (Framework, Redistributables, Data; or the Installer itself on
 * a self-update): where it comes from, where it is downloaded and extracted to, and how far it
 * got. A repair takes the zips from the copies kept in the uninstaller folder. After extraction
 * the Framework and Redistributables list the installers (*.exe) they brought, in name order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Installer.Enums;
using Installer.Interfaces;

namespace Installer.DataModels
{
    public class ExternalFileInfo
    {
        public ExternalFileInfo(ExternalFilesEnum id, IAppInstallInfo appInstallInfo, IVersionedDataUrl installerInfo, string tempFolderPath, string installFolderPath, string uninstallerFolderPath, bool isRepair)
        {
            Id = id;
            SourceUrl = GetSourceUrl(id, appInstallInfo, installerInfo, uninstallerFolderPath, isRepair);
            DownloadFilePath = GetFilePath(tempFolderPath, id);
            IsExtractable = id == ExternalFilesEnum.Framework || id == ExternalFilesEnum.Redistributables || id == ExternalFilesEnum.Data;
            ExtractFolderPath = id == ExternalFilesEnum.Data ? installFolderPath
                              : IsExtractable ? Path.Combine(tempFolderPath, id.ToString())
                              : null;
        }

        public ExternalFilesEnum Id { get; }

        public string SourceUrl { get; }

        public string DownloadFilePath { get; }

        public bool IsExtractable { get; }

        public string ExtractFolderPath { get; }

        public bool IsDownloaded { get; set; }

        public bool IsExtracted { get; set; }

        /// <summary>
        /// The installers still to run, first one next
        /// </summary>
        public List<string> FilesToInstall { get; } = new List<string>();

        /// <summary>
        /// Lists the extracted installers of the Framework or Redistributables; the Data has none
        /// </summary>
        public void InitFilesToInstall()
        {
            if (Id == ExternalFilesEnum.Framework || Id == ExternalFilesEnum.Redistributables)
            {
                FilesToInstall.AddRange(Directory.GetFiles(ExtractFolderPath, "*.exe").OrderBy(path => path, StringComparer.OrdinalIgnoreCase));
            }
        }

        public static string GetFilePath(string folderPath, ExternalFilesEnum id)
        {
            return id == ExternalFilesEnum.None ? null
                 : Path.Combine(folderPath, id == ExternalFilesEnum.Installer ? "Installer.exe" : id + ".zip");
        }

        public static string GetSourceUrl(ExternalFilesEnum id, IAppInstallInfo appInstallInfo, IVersionedDataUrl installerInfo, string uninstallerFolderPath, bool isRepair)
        {
            if (id == ExternalFilesEnum.Installer)
            {
                return installerInfo.Url;
            }

            if (isRepair)
            {
                return GetFilePath(uninstallerFolderPath, id);
            }

            switch (id)
            {
                case ExternalFilesEnum.Framework:
                    return appInstallInfo.FrameworkUrl;
                case ExternalFilesEnum.Redistributables:
                    return appInstallInfo.RedistributablesUrl;
                case ExternalFilesEnum.Data:
                    return appInstallInfo.DataUrl;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The install order: None → Framework → Redistributables → Data → None
        /// </summary>
        public static ExternalFilesEnum GetNextFileId(ExternalFilesEnum id)
        {
            switch (id)
            {
                case ExternalFilesEnum.None:
                    return ExternalFilesEnum.Framework;
                case ExternalFilesEnum.Framework:
                    return ExternalFilesEnum.Redistributables;
                case ExternalFilesEnum.Redistributables:
                    return ExternalFilesEnum.Data;
                default:
                    return ExternalFilesEnum.None;
            }
        }
    }
}
