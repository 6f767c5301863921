/* SKELETON */
using System;
using Installer.Enums;
namespace Installer.Helpers
{
    public static class ResourceHelper
    {
        public const string FrameworkZipResourceName = "Framework.zip";
        public const string RedistributablesZipResourceName = "Redistributables.zip";
        public const string DataZipResourceName = "Data.zip";
        public static bool TryGetEmbeddedResourceLength(string name, out long length) => throw new NotImplementedException();
        public static void ExportEmbeddedTextResources(string folderPath) => throw new NotImplementedException();
        public static bool ExportEmbeddedResource(ExternalFilesEnum id, string folderPath) => throw new NotImplementedException();
    }
}
