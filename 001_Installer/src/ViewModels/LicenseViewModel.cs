/* SKELETON */
using Installer.Models;
namespace Installer.ViewModels
{
    public class LicenseViewModel
    {
        public LicenseViewModel(InstallerModel installerModel) { }

    }
}
