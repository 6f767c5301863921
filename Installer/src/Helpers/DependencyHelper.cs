/*
 * Runs one dependency installer (the .NET Framework or the redistributables) silently on a
 * background task and waits for it. Exit codes 0 and 1638 (a newer version is installed) complete;
 * 3010 and 1641 complete too and set IsRebootForced; any other code, or a failure to start, raises
 * InstallError.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Installer.Helpers
{
    public class DependencyHelper
    {
        private readonly bool _isRedist;

        public string Path { get; }
        public bool IsRebootForced { get; private set; }

        public event Action InstallCompleted;
        public event Action<Exception> InstallError;

        public DependencyHelper(string path, bool isRedist)
        {
            Path = path;
            _isRedist = isRedist;
        }

        public void Install()
        {
            Task.Run(() =>
            {
                int exitCode;

                try
                {
                    string args = _isRedist ? "/install /quiet /norestart" : "/q /norestart";

                    using (Process process = Process.Start(new ProcessStartInfo(Path, args) { UseShellExecute = false }))
                    {
                        process.WaitForExit();
                        exitCode = process.ExitCode;
                    }
                }
                catch (Exception ex)
                {
                    InstallError?.Invoke(ex);

                    return;
                }

                switch (exitCode)
                {
                    case 0:
                    case 1638:
                        break;
                    case 3010:
                    case 1641:
                        IsRebootForced = true;
                        break;
                    default:
                        InstallError?.Invoke(new Exception($"The installer exited with code {exitCode}."));
                        return;
                }

                InstallCompleted?.Invoke();
            });
        }
    }
}
