/*
 * What the setup app installs: the product and maker names, the bundle id and the file types the
 * product opens.
 */
using Installer.Enums;

namespace Installer.DataModels
{
    public class InstallerCustomDataModel
    {
        public string ApplicationName { get; set; }
        public string ManufacturerName { get; set; }
        public BundleIdEnum BundleId { get; set; }
        public string[] Extensions { get; set; }
    }
}
