/*
 * Edits the auto-update flag on the shared application settings and persists it on demand. The
 * property writes straight through to IApplicationSettings, so a change lives only in memory until
 * SaveCommand calls Save. Save then logs and shows a confirmation.
 */
using Prism.Commands;
using Prism.Mvvm;
using Services.Interfaces;
using FennoLin.Interfaces;

namespace FennoLin.ViewModels.AppUpdate
{
    /// <summary>
    /// The update settings and their save.
    /// </summary>
    public class AppUpdateSettingsViewModel : BindableBase
    {
        private readonly IApplicationSettings _applicationSettings;
        private readonly ILog _logger;
        private readonly IInteractionService _interactionService;

        public AppUpdateSettingsViewModel(IApplicationSettings applicationSettings, IStatisticsEngine statisticsEngine, ILog logger,
            IInteractionService interactionService, IReminderService reminderService)
        {
            _applicationSettings = applicationSettings;
            _logger = logger;
            _interactionService = interactionService;
            SaveCommand = new DelegateCommand(ExecuteSave);
        }

        public DelegateCommand SaveCommand { get; }

        public bool IsAutoUpdateEnabled
        {
            get { return _applicationSettings.IsAutoUpdateEnabled; }
            // There is no backing field, so the change notification has to be raised by hand after
            // the settings object is written.
            set { _applicationSettings.IsAutoUpdateEnabled = value; OnPropertyChanged(); }
        }

        private async void ExecuteSave()
        {
            _applicationSettings.Save();
            _logger.Info("Update settings saved");
            // The alert comes after Save and the log line, so it appears only once Save has
            // returned without throwing.
            await _interactionService.ShowAlertAsync("Your update settings have been saved.", "Information");
        }
    }
}
