/*
 * The complete page's view model: which grid shows (success, error, uninstall), the e-mail offer of
 * the editions that have it, and finish: the e-mail event when an address was given and agreed to,
 * the installed app's start, then exit.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Installer.Commands;
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces;
using Installer.Models;

namespace Installer.ViewModels
{
    public class CompleteViewModel : ViewModelBase, INavigateAware
    {
        private readonly InstallerModel _installerModel;

        /// <summary>
        /// The last action started, to tell an ended uninstall
        /// </summary>
        private InstallActionEnum _installAction;

        public CompleteViewModel(InstallerModel installerModel)
        {
            _installerModel = installerModel;
            _installerModel.InstallActionChanged += installAction => _installAction = installAction;

            FinishCommand = new RelayCommand(() => _ = Finish());
        }

        public bool IsError => _installerModel.IsError;

        public bool IsUninstall => !IsError && _installAction == InstallActionEnum.Uninstall;

        public bool IsSuccess => !IsError && !IsUninstall;

        public bool IsEmail => ApplicationHelper.Data.Settings.IsEmail;

        public string Email { get; set; }

        public bool IsAgreed { get; set; }

        public ICommand FinishCommand { get; }

        public void OnNavigateTo()
        {
            OnPropertyChanged(string.Empty);
        }

        private async Task Finish()
        {
            if (!string.IsNullOrEmpty(Email) && IsAgreed)
            {
                await _installerModel.SendEmailEnteredAnalyticsEvent(Email);
            }

            await _installerModel.TryRunInstalledApplication();
            await _installerModel.Exit();
        }
    }
}
