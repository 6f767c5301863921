/*
 * The registry hives RegistryHelper reaches.
 */
namespace Installer.Enums
{
    public enum RegistryRootEnum
    {
        HKCR,
        HKCC,
        HKCU,
        HKLM,
        HKU
    }
}
