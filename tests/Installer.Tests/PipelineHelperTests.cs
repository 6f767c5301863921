/*
 * The install pipeline's helpers on real data in a temp folder: a download from the local server,
 * a zip extraction, dependency installers given as shell scripts with their exit codes, and the
 * folder and shortcut work of the file-system helper.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Installer.Helpers;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// Each test gets its own GUID-named temp folder, removed with its contents when xUnit disposes
    /// the instance.
    /// </summary>
    public class PipelineHelperTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"));

        public PipelineHelperTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// Waits for the outcome a helper reports through its events
        /// </summary>
        private static string Wait(TaskCompletionSource<string> outcome, Action start)
        {
            // Handlers must already be attached, since start may raise an outcome event before
            // Wait gets to the timeout.
            start();
            // If no outcome event comes within 30 seconds the test fails with this message instead
            // of hanging.
            Assert.True(outcome.Task.Wait(TimeSpan.FromSeconds(30)), "no outcome event");
            return outcome.Task.Result;
        }

        [Fact]
        public void DownloadFetchesFileOrReportsMissingOne()
        {
            // 300000 bytes repeating 0 to 255, so a missing or shifted chunk shows in the byte
            // comparison below.
            byte[] content = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            using (var server = new LocalServer())
            {
                server.Files["/Data.zip"] = content;
                // The target sits in a "sub" folder that does not exist yet, so the helper has to
                // create it.
                string target = Path.Combine(_folder, "sub", "Data.zip");
                int lastProgress = -1;
                var outcome = new TaskCompletionSource<string>();
                var downloader = new DownloadHelper(server.BaseUrl + "Data.zip", target);
                // Keeping the highest value reported means the download must reach 100 at some
                // point.
                downloader.ProgressChanged += p => lastProgress = Math.Max(lastProgress, p);
                // TrySetResult makes only the first outcome count; a second event is ignored
                // rather than throwing.
                downloader.DownloadCompleted += () => outcome.TrySetResult("completed");
                downloader.DownloadError += ex => outcome.TrySetResult("error");

                Assert.Equal("completed", Wait(outcome, downloader.StartDownload));
                Assert.Equal(100, lastProgress);
                Assert.Equal(content, File.ReadAllBytes(target));

                // A fresh source is needed because the first one has already completed.
                outcome = new TaskCompletionSource<string>();
                // The server has no Missing.zip, so it answers 404 and the helper must raise
                // DownloadError.
                var missing = new DownloadHelper(server.BaseUrl + "Missing.zip", target + "2");
                missing.DownloadCompleted += () => outcome.TrySetResult("completed");
                missing.DownloadError += ex => outcome.TrySetResult("error");
                Assert.Equal("error", Wait(outcome, missing.StartDownload));
            }
        }

        [Fact]
        public void ExtractWritesFilesOrReportsBadZip()
        {
            string zipPath = Path.Combine(_folder, "Data.zip");
            // One entry at the root and one in "bin", so extraction must also create sub folders.
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("a.txt").Open())) writer.Write("first");
                using (var writer = new StreamWriter(archive.CreateEntry("bin/b.txt").Open())) writer.Write("second");
            }
            string target = Path.Combine(_folder, "out");
            int lastProgress = -1;
            var outcome = new TaskCompletionSource<string>();
            var extractor = new ZipHelper(zipPath, target);
            // Only the last value is kept, so the final progress report itself must be 100.
            extractor.ProgressChanged += p => lastProgress = p;
            extractor.ExtractCompleted += () => outcome.TrySetResult("completed");
            extractor.ExtractError += ex => outcome.TrySetResult("error");

            Assert.Equal("completed", Wait(outcome, () => extractor.StartExtract(true)));
            Assert.Equal(100, lastProgress);
            Assert.Equal("first", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(target, "bin", "b.txt")));

            string notZip = Path.Combine(_folder, "bad.zip");
            // A text file with a .zip name must end in ExtractError, not in completion.
            File.WriteAllText(notZip, "no zip");
            outcome = new TaskCompletionSource<string>();
            var bad = new ZipHelper(notZip, target);
            bad.ExtractCompleted += () => outcome.TrySetResult("completed");
            bad.ExtractError += ex => outcome.TrySetResult("error");
            Assert.Equal("error", Wait(outcome, () => bad.StartExtract(true)));
        }

        /// <summary>
        /// Exit code 0 must complete, and exit code 1 must fail with a message naming that code.
        /// </summary>
        [Theory]
        [InlineData(0, "completed")]
        [InlineData(1, "error: The installer exited with code 1.")]
        public void DependencyExitCodeDecidesOutcome(int exitCode, string expected)
        {
            string script = Path.Combine(_folder, "setup.sh");
            // A shell script stands in for a dependency installer; chmod +x lets the process start
            // it directly.
            File.WriteAllText(script, "#!/bin/sh\nexit " + exitCode + "\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            var outcome = new TaskCompletionSource<string>();
            var installer = new DependencyHelper(script, true);
            installer.InstallCompleted += () => outcome.TrySetResult("completed");
            installer.InstallError += ex => outcome.TrySetResult("error: " + ex.Message);

            Assert.Equal(expected, Wait(outcome, installer.Install));
            // Neither exit code may force a reboot.
            Assert.False(installer.IsRebootForced);
        }

        [Fact]
        public void FoldersAndShortcuts()
        {
            string app = Path.Combine(_folder, "app");
            Directory.CreateDirectory(Path.Combine(app, "bin"));
            File.WriteAllBytes(Path.Combine(app, "testapp.exe"), new byte[10]);
            File.WriteAllBytes(Path.Combine(app, "bin", "lib.dll"), new byte[20]);
            // The size is the sum of all file lengths, nested ones included: 10 + 20 = 30.
            Assert.Equal(30, FileSystemHelper.GetDirectorySize(app));

            FileSystemHelper.RemoveDirectory(app);
            Assert.False(Directory.Exists(app));
            // A missing folder measures 0, and a second RemoveDirectory on it must not throw.
            Assert.Equal(0, FileSystemHelper.GetDirectorySize(app));
            FileSystemHelper.RemoveDirectory(app);

            // Mono has no all-users desktop or Start-menu folder: the shortcuts land in the current folder.
            string current = Directory.GetCurrentDirectory();
            // The current directory is process-wide, so it is restored in the finally even when an
            // assertion fails.
            Directory.SetCurrentDirectory(_folder);
            try
            {
                string shortcut = Path.Combine(_folder, "testapp.url");
                FileSystemHelper.CreateShortcuts("testapp", Path.Combine(app, "testapp.exe"));
                Assert.Contains("URL=file:///", File.ReadAllText(shortcut));
                // Shortcuts are removed by application name alone.
                FileSystemHelper.RemoveShortcuts("testapp");
                Assert.False(File.Exists(shortcut));
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }
    }
}
