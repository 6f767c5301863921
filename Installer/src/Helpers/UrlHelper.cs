/*
 * Holds the application's link set and opens links in a browser. The static constructor resolves
 * the link set once from the IoC container on first use of the class, and Init only records the
 * IsFastUrls flag. OpenUrl tries the shell's default handler first. If that throws, it starts
 * IEXPLORE.EXE from its fixed path with new-window arguments, and a second failure is ignored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Web.Script.Serialization;
using Installer.DataModels;
using Installer.Helpers.HardwareID;
using Unity;

namespace Installer.Helpers
{
    /// <summary>
    /// This is a helper for the Urls, it contains the links for the application
    /// </summary>
    public static class UrlHelper
    {
        #region Browsers

        private static string _iexplorerPath
        {
            get => $@"C:\Program Files\Internet Explorer\IEXPLORE.EXE";
        }

        private static string _iexplorerArgs
        {
            get => $@"-nohome -new";
        }

        #endregion

        public static bool IsFastUrls { get; private set; }

        public static UrlPack Urls { get; private set; }

        static UrlHelper()
        {
            // Runs on first access to any member, so the container must already hold a UrlPack
            // registration by then; a failure here surfaces as a TypeInitializationException.
            Urls = Installer.IoCContainer.Instance.Resolve<UrlPack>();
        }

        /// <summary>
        /// Opens the Url with the System default browser or internal web browser (IE9)
        /// </summary>
        /// <param name="url">Url</param>
        public static void OpenUrl(string url)
        {
            // Null or empty links are ignored without notice.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            try
            {
                Process.Start(url); // starts the default app associated with the URI
            }
            catch (Exception)
            {
                // The fallback runs only when that exe exists, and its own errors are swallowed,
                // so OpenUrl does not throw from this path.
                if (File.Exists(_iexplorerPath))
                {
                    try
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = _iexplorerPath,
                            Arguments = $"{_iexplorerArgs} {url}"
                        });
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// Initialize the Urls with the request parameters
        /// </summary>
        /// <param name="isFastUrls"><c>True</c> when we need NOT to let the website know our OS name and Email address, else <c>False</c></param>
        public static void Init(bool isFastUrls)
        {
            // Only stores the flag; Urls is not re-resolved here.
            IsFastUrls = isFastUrls;
        }
    }
}
