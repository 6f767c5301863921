/*
 * Extracts a zip file into a folder on a background task, reporting the percent of uncompressed
 * bytes written. It ends with ExtractCompleted, or ExtractError when the file is no readable zip or
 * a file cannot be written. StopExtract stops after the current entry: IsCanceled is set and
 * ExtractCompleted follows.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Installer.Helpers
{
    /// <summary>
    /// Each instance extracts one zip file. The events are raised on a thread-pool task, not on the
    /// caller's thread, so UI handlers must marshal back themselves.
    /// </summary>
    public class ZipHelper
    {
        private readonly string _folderPath;

        public string SourceFile { get; }
        public bool IsCanceled { get; private set; }

        public event Action<int> ProgressChanged;
        public event Action ExtractCompleted;
        public event Action<Exception> ExtractError;

        public ZipHelper(string zipFile, string folderPath)
        {
            SourceFile = zipFile;
            _folderPath = folderPath;
        }

        /// <summary>
        /// Clears any earlier cancel and returns at once. If Extract throws, the exception goes to
        /// ExtractError and ExtractCompleted is skipped.
        /// </summary>
        public void StartExtract(bool overwrite)
        {
            IsCanceled = false;

            Task.Run(() =>
            {
                try
                {
                    Extract(overwrite);
                }
                catch (Exception ex)
                {
                    ExtractError?.Invoke(ex);

                    return;
                }

                ExtractCompleted?.Invoke();
            });
        }

        public void StopExtract()
        {
            // The flag is checked only before each entry, so the entry being written still
            // finishes.
            IsCanceled = true;
        }

        private void Extract(bool overwrite)
        {
            using (ZipArchive archive = ZipFile.OpenRead(SourceFile))
            {
                // The floor of 1 avoids dividing by zero when an archive holds only folders or
                // empty files. In that case every report is 0.
                long totalBytes = Math.Max(1, archive.Entries.Sum(entry => entry.Length));
                long doneBytes = 0;
                int lastPercents = -1;

                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (IsCanceled)
                    {
                        return;
                    }

                    string path = Path.Combine(_folderPath, entry.FullName);

                    // An empty Name means the full name ends with a separator, which marks a
                    // folder entry.
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(path);
                    }
                    else
                    {
                        // The parent folders are created first because an archive need not list a
                        // file's folders before the file.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        entry.ExtractToFile(path, overwrite);
                    }

                    doneBytes += entry.Length;
                    // For example, with 300 bytes in total, a 100-byte first entry gives 100 * 100
                    // / 300 = 33.
                    int percents = (int)(doneBytes * 100 / totalBytes);

                    // Skipping repeated values means a run of small entries sends one event, not
                    // one each.
                    if (percents != lastPercents)
                    {
                        lastPercents = percents;
                        ProgressChanged?.Invoke(percents);
                    }
                }
            }
        }
    }
}
