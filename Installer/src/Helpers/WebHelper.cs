/*
 * Reads the install-info XML documents from a local path or an http(s) URL, and finds a file's
 * size before the download (a local file's length, or the Content-Length of an HTTP HEAD).
 * Web failures of GetXmlData reach the caller as WebException.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Installer.Helpers
{
    public static class WebHelper
    {
        /// <summary>
        /// The document at a path or URL; null when a local file is missing
        /// </summary>
        public static T GetXmlData<T>(string pathOrUrl) where T : class
        {
            string xml;

            if (IsWebUrl(pathOrUrl))
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    xml = client.DownloadString(pathOrUrl);
                }
            }
            else if (File.Exists(pathOrUrl))
            {
                xml = File.ReadAllText(pathOrUrl);
            }
            else
            {
                return null;
            }

            return SerializeHelper.DeserializeXml<T>(xml);
        }

        public static bool TryGetContentLengthFromUrl(string url, out long length, out Exception ex)
        {
            ex = null;

            try
            {
                if (IsWebUrl(url))
                {
                    var request = WebRequest.Create(url);
                    request.Method = "HEAD";

                    using (var response = request.GetResponse())
                    {
                        length = response.ContentLength;
                    }
                }
                else
                {
                    length = new FileInfo(url).Length;
                }

                return true;
            }
            catch (Exception e)
            {
                length = 0;
                ex = e;

                return false;
            }
        }

        private static bool IsWebUrl(string pathOrUrl)
        {
            return Uri.TryCreate(pathOrUrl, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
