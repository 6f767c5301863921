/*
 * The page that picks the install folder and the action.
 */
namespace Installer.Interfaces.Views
{
    public interface ISelectView : IView
    {
    }
}
