/*
 * Runs an update check against this assembly's version and publishes the outcome as a state record
 * plus a status message. StateInfo is replaced, never mutated, at the start and the end of a
 * check. Because the command observes that property, each replacement re-evaluates whether a check
 * may start, which keeps a second check from starting while one runs.
 */
using Prism.Commands;
using Prism.Mvvm;
using Services.AppUpdate;
using Services.Interfaces;
using FennoLin.Interfaces.ViewModels;

namespace FennoLin.ViewModels.AppUpdate
{
    /// <summary>
    /// Checks whether a newer version than this program is available.
    /// </summary>
    public class CheckForUpdatesViewModel : BindableBase
    {
        private readonly IAppUpdateService _appUpdateService;
        private AppUpdateStateInfo _stateInfo;
        private string _statusText;

        public CheckForUpdatesViewModel(IAppUpdateService appUpdateService, IDatabaseUpdateService databaseUpdateService,
            IScanRepairViewModel scanRepairViewModel, IFileShredderViewModel fileShredderViewModel, IUninstallViewModel uninstallViewModel,
            ITuneupGroupViewModel tuneupGroupViewModel, IStartupOptimizerViewModel startupOptimizerViewModel)
        {
            _appUpdateService = appUpdateService;
            // Enabled when StateInfo is null (no check yet) or Checked; disabled only while the
            // state is Checking.
            CheckForUpdatesCommand = new DelegateCommand(ExecuteCheckForUpdates, () => StateInfo?.State != AppUpdateState.Checking)
                .ObservesProperty(() => StateInfo);
        }

        public DelegateCommand CheckForUpdatesCommand { get; }

        public AppUpdateStateInfo StateInfo
        {
            get { return _stateInfo; }
            set { SetProperty(ref _stateInfo, value); }
        }

        public string StatusText
        {
            get { return _statusText; }
            set { SetProperty(ref _statusText, value); }
        }

        private async void ExecuteCheckForUpdates()
        {
            // Keeps the previous result while checking, or NoUpdateAvailable before the first
            // check.
            StateInfo = new AppUpdateStateInfo(StateInfo?.Status ?? AppUpdateCheckStatus.NoUpdateAvailable, AppUpdateState.Checking);
            var status = await _appUpdateService.CheckForUpdatesAsync(GetType().Assembly.GetName().Version);
            StateInfo = new AppUpdateStateInfo(status, AppUpdateState.Checked);
            // CheckFailed, and any other status, falls through to the failure message.
            StatusText = status == AppUpdateCheckStatus.UpdateAvailable ? "A new version of FennoLin is available."
                : status == AppUpdateCheckStatus.NoUpdateAvailable ? "FennoLin is up to date." : "Could not check for updates.";
        }
    }
}
