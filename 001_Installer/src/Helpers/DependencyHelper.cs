/* SKELETON */
using System;
namespace Installer.Helpers
{
    public class DependencyHelper
    {
        public DependencyHelper(string path, bool isRedist) => throw new NotImplementedException();
        public string Path { get; }
        public bool IsRebootForced { get; private set; }
        public event Action InstallCompleted;
        public event Action<Exception> InstallError;
        public void Install() => throw new NotImplementedException();
    }
}
