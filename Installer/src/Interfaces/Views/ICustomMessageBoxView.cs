/*
 * The installer's message box window.
 */
namespace Installer.Interfaces.Views
{
    public interface ICustomMessageBoxView : IView
    {
    }
}
