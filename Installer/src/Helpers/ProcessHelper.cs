/*
 * Process handling of the installer: running itself from a copy in the temp folder (so the
 * original file can be replaced or deleted), restarting elevated and ending the current process,
 * starting the installed application without elevation, finding its running processes, and the
 * Yes/No questions asked before exiting or retrying a download.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Installer.Localizer;
using MessageBox = Installer.Helpers.MessageBox;

namespace Installer.Helpers
{
    public static class ProcessHelper
    {
        public static bool IsRunFromTemp(string tempFolderPath)
        {
            string runningFolderPath = Path.GetDirectoryName(GetCurrentProcessPath());

            return string.Equals(Path.GetFullPath(runningFolderPath).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(tempFolderPath).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Copies the running exe into the temp folder and restarts it from there with the same arguments
        /// <returns>False when the copy or the start fails</returns>
        /// </summary>
        public static bool RunCopyFromTemp(string tempFolderPath, string fileName)
        {
            try
            {
                string copyPath = Path.Combine(tempFolderPath, fileName);
                File.Copy(GetCurrentProcessPath(), copyPath, true);

                RunProcessExitCurrent(copyPath, true, GetArgsString(Environment.GetCommandLineArgs().Skip(1)));

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex.ExceptionMessage());

                return false;
            }
        }

        /// <summary>
        /// Starts the file (elevated when asked) and ends the current process
        /// </summary>
        public static void RunProcessExitCurrent(string path, bool asAdmin, string args)
        {
            Process.Start(new ProcessStartInfo(path, args)
            {
                UseShellExecute = true,
                Verb = asAdmin ? "runas" : string.Empty
            });

            Environment.Exit(0);
        }

        public static string GetCurrentProcessPath()
        {
            return Process.GetCurrentProcess().MainModule.FileName;
        }

        public static string GetArgsString(IEnumerable<string> args)
        {
            return string.Join(" ", args.Select(arg => arg.Contains(" ") ? "\"" + arg + "\"" : arg));
        }

        /// <summary>
        /// True when a process of the installed application is running
        /// </summary>
        public static bool IsWow64ApplicationStarted(string appName)
        {
            return Process.GetProcessesByName(appName).Length > 0;
        }

        /// <summary>
        /// Starts the file through the shell, so it runs without the installer's elevation
        /// </summary>
        public static void RunProcessNoAdmin(string path)
        {
            Process.Start("explorer.exe", "\"" + path + "\"");
        }

        public static bool AskExitConfirmation()
        {
            return MessageBox.Show("Are you sure you want to exit?".Translate(), "Warning!".Translate(), MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public static bool AskTryAgainConfirmation()
        {
            return MessageBox.Show("Do you want to try again?".Translate(), "We're having trouble connecting.".Translate(), MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }
    }
}
