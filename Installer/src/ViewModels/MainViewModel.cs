/*
 * The main window's view model: it hosts the page the installer navigates to, starts the work when
 * the window has loaded (off the UI thread, as it may fetch over the web) and exits through the
 * installer's confirmation.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Installer.Commands;
using Installer.Models;

namespace Installer.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private readonly InstallerModel _installerModel;
        private FrameworkElement _currentView;

        public MainViewModel(InstallerModel installerModel)
        {
            _installerModel = installerModel;
            _installerModel.CurrentViewChanged += view => CurrentView = view;

            ExitCommand = new RelayCommand(() => _ = _installerModel.Exit());
        }

        public FrameworkElement CurrentView
        {
            get => _currentView;
            private set
            {
                _currentView = value;
                OnPropertyChanged();
            }
        }

        public ICommand ExitCommand { get; }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            _ = Task.Run(() => _installerModel.OnLoaded());
        }
    }
}
