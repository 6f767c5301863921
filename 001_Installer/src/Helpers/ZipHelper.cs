/* SKELETON */
using System;
namespace Installer.Helpers
{
    public class ZipHelper
    {
        public ZipHelper(string zipFile, string folderPath) => throw new NotImplementedException();
        public string SourceFile { get; }
        public bool IsCanceled { get; private set; }
        public event Action<int> ProgressChanged;
        public event Action ExtractCompleted;
        public event Action<Exception> ExtractError;
        public void StartExtract(bool overwrite) => throw new NotImplementedException();
        public void StopExtract() => throw new NotImplementedException();
    }
}
