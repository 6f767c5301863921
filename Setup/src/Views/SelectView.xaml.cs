/*
 * Code-behind for the install-folder page; it only loads its XAML.
 */
using Installer.Interfaces.Views;

namespace Luminar3_Setup.Views
{
    public partial class SelectView : ISelectView
    {
        public SelectView()
        {
            InitializeComponent();
        }
    }
}
