/*
 * The action the installer carries out.
 */
namespace Installer.Enums
{
    public enum InstallActionEnum
    {
        Install,
        Update,
        Repair,
        Uninstall
    }
}
