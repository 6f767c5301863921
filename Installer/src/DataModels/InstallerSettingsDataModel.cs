/*
 * The setup app's edition switches: whether the completion page asks for an e-mail, whether
 * plugins are installed, the Chinese edition and the beta channel.
 */
namespace Installer.DataModels
{
    public class InstallerSettingsDataModel
    {
        public bool IsEmail { get; set; }
        public bool IsPlugin { get; set; }
        public bool IsChinese { get; set; }
        public bool IsBetaTest { get; set; }
    }
}
