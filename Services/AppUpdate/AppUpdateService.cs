/*
 * Implements the update check and the application settings store. The check runs on the thread
 * pool, loads the local ini file through HttpRequestUtils, reads a version string from it and
 * compares that with the version it was given. The settings class reads its flag from the registry
 * when constructed and writes it back only on Save.
 */
using System;
using System.Threading.Tasks;
using Services.Interfaces;
using Services.Utils;

namespace Services.AppUpdate
{
    public class AppUpdateService : IAppUpdateService
    {
        public Task<AppUpdateCheckStatus> CheckForUpdatesAsync(Version installedVersion)
        {
            return Task.Run(() =>
            {
                var ini = new HttpRequestUtils();
                ini.LoadLocalIniFile();
                Version newest;
                if (!Version.TryParse(ini.getUpdatePackageRemoteVersion(), out newest))
                    return AppUpdateCheckStatus.CheckFailed;
                return newest > installedVersion ? AppUpdateCheckStatus.UpdateAvailable : AppUpdateCheckStatus.NoUpdateAvailable;
            });
        }
    }

    public class DatabaseUpdateService : IDatabaseUpdateService
    {
    }

    public class StatisticsEngine : IStatisticsEngine
    {
    }

    public class ReminderService : IReminderService
    {
    }

    public class ApplicationSettings : IApplicationSettings
    {
        public ApplicationSettings()
        {
            // Only a stored "0" disables updates; a missing value or any other text leaves them
            // enabled.
            IsAutoUpdateEnabled = RegistryUtils.GetRegistryKeyValue<string>("IsAutoUpdateEnabled", false) != "0";
        }

        public bool IsAutoUpdateEnabled { get; set; }

        public void Save()
        {
            RegistryUtils.SetRegistryKeyValue("IsAutoUpdateEnabled", IsAutoUpdateEnabled ? "1" : "0", false);
        }
    }
}
