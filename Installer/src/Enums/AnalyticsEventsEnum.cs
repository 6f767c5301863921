/*
 * The events AnalyticsHelper reports to the statistics server.
 */
namespace Installer.Enums
{
    public enum AnalyticsEventsEnum
    {
        None,
        InstallerStarted,
        CidUpdate,
        InstallationCanceled,
        InstalledAppLaunched,
        EmailEntered,
        InstalSuccess,
        UpdateSuccess,
        RepairSuccess,
        UninstallSuccess
    }
}
