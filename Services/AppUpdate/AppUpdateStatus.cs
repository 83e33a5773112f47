/*
 * The outcome of an update check, and whether a check is still running.
 */
namespace Services.AppUpdate
{
    public enum AppUpdateCheckStatus
    {
        NoUpdateAvailable,
        UpdateAvailable,
        CheckFailed
    }

    public enum AppUpdateState
    {
        Checking,
        Checked
    }
}
