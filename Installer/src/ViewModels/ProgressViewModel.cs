/*
 * The progress page's view model: the total progress, a header naming the running action and a
 * cancel that exits through the installer's confirmation.
 */
using System.Windows.Input;
using Installer.Commands;
using Installer.Enums;
using Installer.Localizer;
using Installer.Models;

namespace Installer.ViewModels
{
    /// <summary>
    /// Bound by the progress page; both properties have private setters and change only through the
    /// installer model's events, which it subscribes to once in the constructor and never detaches.
    /// </summary>
    public class ProgressViewModel : ViewModelBase
    {
        private int _progress;
        /// <summary>
        /// Until the first InstallActionChanged event arrives the header shows a generic waiting
        /// text, translated once when the view model is built.
        /// </summary>
        private string _header = "Please wait...".Translate();

        public ProgressViewModel(InstallerModel installerModel)
        {
            installerModel.ProgressChanged += progress => Progress = progress;
            installerModel.InstallActionChanged += OnInstallActionChanged;

            // Cancel does not stop anything here directly; it asks the model to exit, and the
            // returned task is discarded so the command returns at once.
            CancelCommand = new RelayCommand(() => _ = installerModel.Exit());
        }

        public int Progress
        {
            get => _progress;
            private set
            {
                _progress = value;
                OnPropertyChanged();
            }
        }

        public string Header
        {
            get => _header;
            private set
            {
                _header = value;
                OnPropertyChanged();
            }
        }

        public ICommand CancelCommand { get; }

        private void OnInstallActionChanged(InstallActionEnum installAction)
        {
            // Any action other than Update, Repair or Uninstall, Install included, falls to the
            // installing header.
            string header = installAction switch
            {
                InstallActionEnum.Update => "Updating <AppName>...",
                InstallActionEnum.Repair => "Repairing <AppName>...",
                InstallActionEnum.Uninstall => "Uninstalling <AppName>...",
                _ => "Installing <AppName>..."
            };

            // Translate sees the text with the <AppName> marker still in it, and ReplaceAppName
            // puts in the name only afterwards.
            Header = header.Translate().ReplaceAppName();
        }
    }
}
