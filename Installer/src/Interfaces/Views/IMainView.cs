/*
 * The installer's main window, shown modally; it hosts the current page.
 */
namespace Installer.Interfaces.Views
{
    public interface IMainView : IView
    {
        bool? ShowDialog();
    }
}
