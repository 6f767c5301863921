/*
 * Marks a page or window that the installer resolves from the container and shows.
 */
namespace Installer.Interfaces
{
    public interface IView
    {
    }
}
