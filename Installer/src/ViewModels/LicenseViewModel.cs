/*
 * The licence page's view model: accepting starts the installer's work off the UI thread,
 * declining exits.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Installer.Commands;
using Installer.Models;

namespace Installer.ViewModels
{
    public class LicenseViewModel : ViewModelBase
    {
        public LicenseViewModel(InstallerModel installerModel)
        {
            AcceptCommand = new RelayCommand(() => _ = Task.Run(() => installerModel.Start()));
            DeclineCommand = new RelayCommand(() => _ = installerModel.Exit());
        }

        public ICommand AcceptCommand { get; }

        public ICommand DeclineCommand { get; }
    }
}
