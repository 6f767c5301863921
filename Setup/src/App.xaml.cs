/*
 * Fills the shared container first and then runs the base startup, so every registration exists
 * before OnAppStartup starts.
 */
using System.Windows;

using Luminar3_Setup.Models;

using Installer;
using Installer.Helpers;

namespace Luminar3_Setup
{
    public partial class App : AppInstaller
    {
        private const string MutexName = "{79F3DA5D-93E1-4D17-88C8-0D720423CCDC}";

        private void OnStartup(object sender, StartupEventArgs e)
        {
            IoCContainer.Init(IoCModel.GetIoCContainer());

            OnAppStartup();
        }

        /// <summary>
        /// Hands the fixed name above to the base installer class.
        /// </summary>
        protected override string GetAppMutexName()
        {
            return MutexName;
        }
    }
}
