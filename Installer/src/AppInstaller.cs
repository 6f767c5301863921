/*
 * The setup app's base class. OnAppStartup lets only one installer run: a second instance shuts
 * down. The first one resolves the shared InstallerModel, whose Init shows the main window
 * modally, and shuts the application down when that window is gone.
 */
using System;
using System.Threading;
using System.Windows;
using Installer.Models;
using Unity;

namespace Installer
{
    public abstract class AppInstaller : Application
    {
        /// <summary>
        /// Held for the whole run, so a second instance finds it taken
        /// </summary>
        private Mutex _mutex;

        protected abstract string GetAppMutexName();

        protected void OnAppStartup()
        {
            if (!TryTakeMutex())
            {
                Shutdown();

                return;
            }

            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            IoCContainer.Instance.Resolve<InstallerModel>().Init();

            Shutdown();
        }

        /// <summary>
        /// Waits a few seconds for the mutex: the installer restarts itself (a copy in temp, an
        /// updated installer), and the new process may start before the old one has ended
        /// </summary>
        private bool TryTakeMutex()
        {
            _mutex = new Mutex(false, GetAppMutexName());

            try
            {
                return _mutex.WaitOne(TimeSpan.FromSeconds(5));
            }
            catch (AbandonedMutexException)
            {
                // The old process ended without releasing it; the mutex is ours now
                return true;
            }
        }
    }
}
