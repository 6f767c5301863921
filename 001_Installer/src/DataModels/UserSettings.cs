/* SKELETON */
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
