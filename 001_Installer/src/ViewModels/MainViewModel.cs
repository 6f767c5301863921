/* SKELETON */
using Installer.Models;
namespace Installer.ViewModels
{
    public class MainViewModel
    {
        public MainViewModel(InstallerModel installerModel) { }
        public void OnLoaded(object sender, System.Windows.RoutedEventArgs e) => throw new System.NotImplementedException();
    }
}
