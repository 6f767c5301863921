/*
 * The AppInstallInfo.xml document, read with XmlSerializer:
 * <AppInstallInfo><Version/><FrameworkVersion/><InstallerInfoUrl/><FrameworkUrl/>
 * <RedistributablesUrl/><DataUrl/></AppInstallInfo>. It is valid when both versions parse and
 * every URL is given. The embedded installer ships bare file names, which
 * AppendFolderPathToAllUrls turns into paths in the folder they were exported to.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Installer.Helpers;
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

        /// <summary>
        /// The application's own file is the Data zip
        /// </summary>
        [XmlIgnore]
        public string Url => DataUrl;

        public Version GetVersion() => ApplicationHelper.GetVersion(Version);

        public Version GetFrameworkVersion() => ApplicationHelper.GetVersion(FrameworkVersion);

        public bool IsValid()
        {
            return GetVersion() != null && GetFrameworkVersion() != null
                && new[] { InstallerInfoUrl, FrameworkUrl, RedistributablesUrl, DataUrl }.All(url => !string.IsNullOrEmpty(url));
        }

        public void AppendFolderPathToAllUrls(string folderPath)
        {
            InstallerInfoUrl = Path.Combine(folderPath, InstallerInfoUrl);
            FrameworkUrl = Path.Combine(folderPath, FrameworkUrl);
            RedistributablesUrl = Path.Combine(folderPath, RedistributablesUrl);
            DataUrl = Path.Combine(folderPath, DataUrl);
        }
    }
}
