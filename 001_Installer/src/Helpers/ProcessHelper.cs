/* SKELETON */
using System;
using System.Collections.Generic;
namespace Installer.Helpers
{
    public static class ProcessHelper
    {
        public static bool IsRunFromTemp(string tempFolderPath) => throw new NotImplementedException();
        public static bool RunCopyFromTemp(string tempFolderPath, string fileName) => throw new NotImplementedException();
        public static void RunProcessExitCurrent(string path, bool asAdmin, string args) => throw new NotImplementedException();
        public static string GetCurrentProcessPath() => throw new NotImplementedException();
        public static string GetArgsString(IEnumerable<string> args) => throw new NotImplementedException();
        public static bool IsWow64ApplicationStarted(string appName) => throw new NotImplementedException();
        public static void RunProcessNoAdmin(string path) => throw new NotImplementedException();
        public static bool AskExitConfirmation() => throw new NotImplementedException();
        public static bool AskTryAgainConfirmation() => throw new NotImplementedException();
    }
}
