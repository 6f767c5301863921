/*
 * Identifies the product bundle; SettingsHelper picks the saved user-data format by it.
 */
namespace Installer.Enums
{
    public enum BundleIdEnum
    {
        Russia_3_Win,
        Russia_3_OSX,
        AirMagic
    }
}
