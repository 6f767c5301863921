/* SKELETON */
using System.Windows;
namespace Installer
{
    public abstract class AppInstaller : Application
    {
        protected abstract string GetAppMutexName();
        protected void OnAppStartup() => throw new System.NotImplementedException();
    }
}
