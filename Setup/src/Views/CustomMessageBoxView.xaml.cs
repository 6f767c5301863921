/*
 * Code-behind for a message-box window; a left-button press anywhere on it calls DragMove, so the
 * window can be dragged by its body.
 */
using System.Windows;
using System.Windows.Input;
using Installer.Commands;
using Installer.Interfaces.Views;

namespace Luminar3_Setup.Views
{
    public partial class CustomMessageBoxView : ICustomMessageBoxView
    {
        public CustomMessageBoxView()
        {
            InitializeComponent();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
