/* SKELETON */
namespace Installer.Commands
{
    public class RelayCommand
    {
    }
}
