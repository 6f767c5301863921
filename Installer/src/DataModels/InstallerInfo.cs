/*
 * The InstallerInfo.xml document, read with XmlSerializer: <InstallerInfo><Version/><Url/></InstallerInfo>,
 * the latest installer's version and where to download it. Valid when the version parses and the
 * URL is given.
 */
using System;
using System.IO;
using Installer.Helpers;
using Installer.Interfaces;

namespace Installer.DataModels
{
    public class InstallerInfo : IVersionedDataUrl
    {
        public string Version { get; set; }

        public string Url { get; set; }

        public Version GetVersion() => ApplicationHelper.GetVersion(Version);

        public bool IsValid() => GetVersion() != null && !string.IsNullOrEmpty(Url);

        public void AppendFolderPathToAllUrls(string folderPath)
        {
            Url = Path.Combine(folderPath, Url);
        }
    }
}
