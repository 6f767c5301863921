/* SKELETON */
using Installer.Models;
namespace Installer.ViewModels
{
    public class ProgressViewModel
    {
        public ProgressViewModel(InstallerModel installerModel) { }

    }
}
