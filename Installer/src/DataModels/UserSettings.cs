/*
 * The older saved activation data (UserSettings.xml, User.dat); IsExtended tells the extended
 * hardware-id method from the first one.
 */
namespace Installer.DataModels
{
    public class UserSettings
    {
        public string Email { get; set; }
        public string ActivationCode { get; set; }
        public string Hash { get; set; }
        public bool IsExtended { get; set; }
    }
}
