/*
 * Code-behind for the progress page; it only loads its XAML.
 */
using System.Windows;
using Installer.Interfaces.Views;

namespace Luminar3_Setup.Views
{
    public partial class ProgressView : IProgressView
    {
        public ProgressView()
        {
            InitializeComponent();
        }
    }
}
