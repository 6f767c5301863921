/*
 * The licence page, shown first on a new install.
 */
namespace Installer.Interfaces.Views
{
    public interface ILicenseView : IView
    {
    }
}
