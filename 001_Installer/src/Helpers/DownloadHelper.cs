/* SKELETON */
using System;
namespace Installer.Helpers
{
    public class DownloadHelper
    {
        public DownloadHelper(string url, string filePath) => throw new NotImplementedException();
        public string SourceUrl { get; }
        public bool IsCanceled { get; private set; }
        public event Action<int> ProgressChanged;
        public event Action DownloadCompleted;
        public event Action<Exception> DownloadError;
        public void StartDownload() => throw new NotImplementedException();
        public void StopDownload() => throw new NotImplementedException();
    }
}
