/*
 * The installer's message box: the registered message-box window, given a fresh view model and
 * shown modally on the UI thread. The window is only ever hidden (a button hides it, and closing
 * it is turned into hiding), so the one instance shows again next time.
 */
using System.ComponentModel;
using System.Windows;
using Installer.Interfaces.Views;
using Installer.ViewModels;
using Unity;

namespace Installer.Helpers
{
    public static class MessageBox
    {
        public static MessageBoxResult Show(string message, string header = null, MessageBoxButton button = MessageBoxButton.OK)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                var window = (Window)IoCContainer.Instance.Resolve<ICustomMessageBoxView>();
                var viewModel = new CustomMessageBoxViewModel(message, header, button, window.Hide);

                window.DataContext = viewModel;
                window.Closing -= OnClosing;
                window.Closing += OnClosing;
                window.ShowDialog();

                return viewModel.Result;
            });
        }

        private static void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ((Window)sender).Hide();
        }
    }
}
