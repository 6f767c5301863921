/*
 * Code-behind for the completion page; once it loads, it puts keyboard focus in the e-mail box.
 */
using System.Windows;
using System.Windows.Controls;
using Installer.Interfaces.Views;

namespace Luminar3_Setup.Views
{
    public partial class CompleteView : ICompleteView
    {
        public CompleteView()
        {
            InitializeComponent();
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            emailTb?.Focus();
        }
    }
}
