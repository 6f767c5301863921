/*
 * The page shown when the action has ended.
 */
namespace Installer.Interfaces.Views
{
    public interface ICompleteView : IView
    {
    }
}
