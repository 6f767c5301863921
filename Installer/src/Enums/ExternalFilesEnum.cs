/*
 * The files the installer fetches, in the order they are processed after the installer itself.
 */
namespace Installer.Enums
{
    public enum ExternalFilesEnum
    {
        None,
        Installer,
        Framework,
        Redistributables,
        Data
    }
}
