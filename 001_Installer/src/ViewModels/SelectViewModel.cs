/* SKELETON */
using Installer.Models;
namespace Installer.ViewModels
{
    public class SelectViewModel
    {
        public SelectViewModel(InstallerModel installerModel) { }

    }
}
