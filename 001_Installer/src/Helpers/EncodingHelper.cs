/* SKELETON */
using System;
namespace Installer.Helpers
{
    public static class EncodingHelper
    {
        public static void FromXmlString<T>(ref T value, string xml) => throw new NotImplementedException();
    }
}
