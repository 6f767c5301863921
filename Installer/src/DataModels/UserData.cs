/*
 * The user's saved activation data as the installed application writes it (User.bin), and the
 * hardware-id generator its method number stands for.
 */
using System.Xml.Serialization;
using Installer.Helpers.HardwareID;

namespace Installer.DataModels
{
    public class UserData
    {
        public string Email { get; set; }
        public string ActivationCode { get; set; }
        public string Hash { get; set; }
        public int HwIdGenerationMethod { get; set; }

        [XmlIgnore]
        public HardwareIDGenerator HardwareIDGenerator { get; set; }

        public void CopyTo(UserData userData)
        {
            userData.Email = Email;
            userData.ActivationCode = ActivationCode;
            userData.Hash = Hash;
            userData.HwIdGenerationMethod = HwIdGenerationMethod;
            userData.HardwareIDGenerator = HardwareIDGenerator;
        }
    }
}
