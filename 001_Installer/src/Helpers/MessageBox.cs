/* SKELETON */
using System.Windows;
namespace Installer.Helpers
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string message, string header = null, MessageBoxButton button = MessageBoxButton.OK) => throw new System.NotImplementedException();
    }
}
