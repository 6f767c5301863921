/*
 * The files an offline build of the setup app carries as manifest resources of its exe (the entry
 * assembly): the three zips and the AppInstallInfo.xml / InstallerInfo.xml documents. A resource
 * is found by the file name its manifest name ends with. The normal build carries none.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Installer.DataModels;
using Installer.Enums;

namespace Installer.Helpers
{
    public static class ResourceHelper
    {
        public const string FrameworkZipResourceName = "Framework.zip";
        public const string RedistributablesZipResourceName = "Redistributables.zip";
        public const string DataZipResourceName = "Data.zip";

        private static readonly string[] _textResourceNames = { "AppInstallInfo.xml", "InstallerInfo.xml" };

        public static bool TryGetEmbeddedResourceLength(string name, out long length)
        {
            using (Stream stream = OpenResource(name))
            {
                length = stream?.Length ?? 0;

                return stream != null;
            }
        }

        /// <summary>
        /// Writes the embedded install-info documents into the folder under their own names
        /// </summary>
        public static void ExportEmbeddedTextResources(string folderPath)
        {
            foreach (string name in _textResourceNames)
            {
                ExportResource(name, Path.Combine(folderPath, name));
            }
        }

        /// <summary>
        /// Writes the embedded zip to its download path in the folder
        /// </summary>
        /// <returns>True on success</returns>
        public static bool ExportEmbeddedResource(ExternalFilesEnum id, string folderPath)
        {
            string filePath = ExternalFileInfo.GetFilePath(folderPath, id);

            try
            {
                return ExportResource(Path.GetFileName(filePath), filePath);
            }
            catch (Exception ex)
            {
                LogHelper.Error($"Can not export [{filePath}] : [{ex.ExceptionMessage()}].");

                return false;
            }
        }

        private static bool ExportResource(string name, string filePath)
        {
            using (Stream stream = OpenResource(name))
            {
                if (stream == null)
                {
                    return false;
                }

                using (FileStream file = File.Create(filePath))
                {
                    stream.CopyTo(file);
                }

                return true;
            }
        }

        private static Stream OpenResource(string name)
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            string resourceName = assembly?.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(name, StringComparison.OrdinalIgnoreCase));

            return resourceName == null ? null : assembly.GetManifestResourceStream(resourceName);
        }
    }
}
