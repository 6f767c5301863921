/*
 * The saved activation data of the other bundle (its User.bin), with its hardware-id method number.
 */
namespace Installer.DataModels
{
    public class PhotolemurUserData
    {
        public string Email { get; set; }
        public string Code { get; set; }
        public string Hash { get; set; }
        public int HwIdGenerationMethod { get; set; }
    }
}
