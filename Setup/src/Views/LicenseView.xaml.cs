/*
 * Code-behind for the license page; it only loads its XAML.
 */
using Installer.Interfaces.Views;

namespace Luminar3_Setup.Views
{
    public partial class LicenseView : ILicenseView
    {
        public LicenseView()
        {
            InitializeComponent();
        }
    }
}
