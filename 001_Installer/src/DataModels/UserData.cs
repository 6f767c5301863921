/* SKELETON */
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
        public void CopyTo(UserData userData) => throw new System.NotImplementedException();
    }
}
