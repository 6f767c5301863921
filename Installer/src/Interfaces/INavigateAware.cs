/*
 * A page's view model that wants to know when the installer navigates to its page.
 */
namespace Installer.Interfaces
{
    public interface INavigateAware
    {
        void OnNavigateTo();
    }
}
