/*
 * Main wizard window; it exposes WPF's modal ShowDialog through IMainView and lets the user drag
 * the window by pressing anywhere on it.
 */
using System.Windows;
using System.Windows.Input;

using Installer.Interfaces.Views;
using Installer.Commands;

namespace Luminar3_Setup.Views
{
    public partial class MainView : IMainView
    {
        public MainView()
        {
            InitializeComponent();
        }

        bool? IMainView.ShowDialog()
        {
            return ShowDialog();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
