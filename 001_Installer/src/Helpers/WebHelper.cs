/* SKELETON */
using System;
namespace Installer.Helpers
{
    public static class WebHelper
    {
        public static T GetXmlData<T>(string pathOrUrl) where T : class => throw new NotImplementedException();
        public static bool TryGetContentLengthFromUrl(string url, out long length, out Exception ex) => throw new NotImplementedException();
    }
}
