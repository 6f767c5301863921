/*
 * The select page's view model: the install folder (changed with a folder picker while nothing is
 * installed), the actions the state allows (Install when nothing is installed, Update when a newer
 * version is offered, Repair and Uninstall when installed), each run off the UI thread, and the
 * plugins when the edition has them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using Installer.Commands;
using Installer.Enums;
using Installer.Helpers;
using Installer.Interfaces;
using Installer.Models;

namespace Installer.ViewModels
{
    public class SelectViewModel : ViewModelBase, INavigateAware
    {
        private readonly InstallerModel _installerModel;

        public SelectViewModel(InstallerModel installerModel)
        {
            _installerModel = installerModel;

            ChangeLocationCommand = new RelayCommand(ChangeLocation);
            InstallCommand = GetActionCommand(InstallActionEnum.Install);
            UpdateCommand = GetActionCommand(InstallActionEnum.Update);
            RepairCommand = GetActionCommand(InstallActionEnum.Repair);
            UninstallCommand = GetActionCommand(InstallActionEnum.Uninstall);
        }

        public string InstallFolderPath
        {
            get => _installerModel.GetInstallFolderPath();
            set
            {
                _installerModel.SetInstallFolderPath(value);
                OnPropertyChanged();
            }
        }

        public bool IsInstall => _installerModel.InstalledVersion == null;

        public bool IsUpdate => !IsInstall && _installerModel.VersionToInstall > _installerModel.InstalledVersion;

        /// <summary>
        /// Repair and Uninstall
        /// </summary>
        public bool IsInstalled => !IsInstall;

        public IEnumerable<IPlugin> Plugins { get; private set; }

        public ICommand ChangeLocationCommand { get; }
        public ICommand InstallCommand { get; }
        public ICommand UpdateCommand { get; }
        public ICommand RepairCommand { get; }
        public ICommand UninstallCommand { get; }

        public void OnNavigateTo()
        {
            Plugins = ApplicationHelper.Data.Settings.IsPlugin ? _installerModel.GetPlugins().ToList() : null;

            OnPropertyChanged(string.Empty);
        }

        private ICommand GetActionCommand(InstallActionEnum installAction)
        {
            return new RelayCommand(() => _ = Task.Run(() => _installerModel.ExecuteInstallAction(installAction)));
        }

        /// <summary>
        /// The app gets a folder of its own in the chosen one, so an uninstall deletes no user files
        /// </summary>
        private void ChangeLocation()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = Path.GetDirectoryName(InstallFolderPath) })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    InstallFolderPath = Path.Combine(dialog.SelectedPath, ApplicationHelper.Data.Custom.ApplicationName);
                }
            }
        }
    }
}
