/*
 * The page that shows the install's progress.
 */
namespace Installer.Interfaces.Views
{
    public interface IProgressView : IView
    {
    }
}
