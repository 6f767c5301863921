/*
 * Downloads one file (an http(s) URL or a local path) to a target path in the background with
 * WebClient, creating the target folder. It reports percent progress and ends with
 * DownloadCompleted, or DownloadError with the failure. StopDownload cancels: IsCanceled is set and
 * DownloadCompleted follows. StartDownload may be called again after an error to retry.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Installer.Helpers
{
    public class DownloadHelper
    {
        private readonly string _filePath;
        private WebClient _client;

        public string SourceUrl { get; }
        public bool IsCanceled { get; private set; }

        public event Action<int> ProgressChanged;
        public event Action DownloadCompleted;
        public event Action<Exception> DownloadError;

        public DownloadHelper(string url, string filePath)
        {
            SourceUrl = url;
            _filePath = filePath;
        }

        public void StartDownload()
        {
            IsCanceled = false;

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));

                _client = new WebClient();
                _client.DownloadProgressChanged += (sender, e) => ProgressChanged?.Invoke(e.ProgressPercentage);
                _client.DownloadFileCompleted += OnDownloadFileCompleted;
                _client.DownloadFileAsync(new Uri(SourceUrl), _filePath);
            }
            catch (Exception ex)
            {
                DownloadError?.Invoke(ex);
            }
        }

        public void StopDownload()
        {
            IsCanceled = true;
            _client?.CancelAsync();
        }

        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null && !IsCanceled)
            {
                DownloadError?.Invoke(e.Error);

                return;
            }

            DownloadCompleted?.Invoke();
        }
    }
}
