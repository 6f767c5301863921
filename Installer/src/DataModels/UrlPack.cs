/*
 * The addresses the installer uses: where the install info is fetched, where analytics events
 * are posted, and the links written into the uninstall entry.
 */
namespace Installer.DataModels
{
    public class UrlPack
    {
        public UrlInstaller Installer { get; set; }
        public UrlAnalytics Analytics { get; set; }
        public UrlRegistry Registry { get; set; }

        public class UrlInstaller
        {
            public string AppInstallInfo { get; set; }
            public string AppInstallInfoLocal { get; set; }
        }

        public class UrlAnalytics
        {
            public string EmailEvent { get; set; }
            public string InstallerEvents { get; set; }
            public string StatisticsEvents { get; set; }
        }

        public class UrlRegistry
        {
            public string HelpLink { get; set; }
            public string InfoAbout { get; set; }
            public string UpdateInfo { get; set; }
        }
    }
}
