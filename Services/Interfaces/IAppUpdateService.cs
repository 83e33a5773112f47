using System;
using System.Threading.Tasks;
using Services.AppUpdate;

namespace Services.Interfaces
{
    public interface IAppUpdateService
    {
        /// <summary>
        /// Whether the newest update package is newer than the installed version.
        /// </summary>
        Task<AppUpdateCheckStatus> CheckForUpdatesAsync(Version installedVersion);
    }

    /// <summary>
    /// Updates of the scan definitions; the update screen takes it, nothing calls it yet.
    /// </summary>
    public interface IDatabaseUpdateService
    {
    }

    /// <summary>
    /// Usage statistics; the update settings take it, nothing calls it yet.
    /// </summary>
    public interface IStatisticsEngine
    {
    }

    /// <summary>
    /// Reminders to register the product; the activation prompt takes it, nothing calls it yet.
    /// </summary>
    public interface IReminderService
    {
    }

    /// <summary>
    /// The user's settings, kept under HKCU\Software\FennoLin.
    /// </summary>
    public interface IApplicationSettings
    {
        bool IsAutoUpdateEnabled { get; set; }

        void Save();
    }
}
