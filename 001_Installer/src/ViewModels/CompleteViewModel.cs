/* SKELETON */
using Installer.Models;
namespace Installer.ViewModels
{
    public class CompleteViewModel
    {
        public CompleteViewModel(InstallerModel installerModel) { }

    }
}
