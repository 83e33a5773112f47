/*
 * Groups the update screen's two parts. The constructor hands the update and database services,
 * plus the five feature view models, to CheckForUpdatesViewModel. It hands the settings,
 * statistics, logging, interaction and reminder services to AppUpdateSettingsViewModel. The class
 * holds no state of its own beyond those two children and one command.
 */
#region Using Directives

using Prism.Mvvm;
using System.Windows.Input;
using FennoLin.Interfaces;
using FennoLin.Interfaces.ViewModels;
using Services;
using Services.Interfaces;

#endregion

namespace FennoLin.ViewModels.AppUpdate
{
	public class AppUpdateMainViewModel : BindableBase
	{
		#region Properties

		public CheckForUpdatesViewModel CheckForUpdatesViewModel { get; private set; }

		public AppUpdateSettingsViewModel UpdateSettingsViewModel { get; private set; }

		public ICommand SaveSettingsCommand { get; private set; }

		#endregion

		#region Constructors

		public AppUpdateMainViewModel(IAppUpdateService appUpdateService, 
			IApplicationSettings applicationSettings,
			IStatisticsEngine statisticsEngine,
			Services.Interfaces.ILog logger,
			IInteractionService userInteractionService,
			IReminderService reminderService,
			IDatabaseUpdateService databaseUpdateService,
			IScanRepairViewModel scanRepairViewModel,
			IFileShredderViewModel fileShredderViewModel,
			IUninstallViewModel uninstallViewModel,
			ITuneupGroupViewModel tuneupGroupViewModel,
			IStartupOptimizerViewModel startupOptimizerViewModel)
		{
			CheckForUpdatesViewModel = new CheckForUpdatesViewModel(appUpdateService, databaseUpdateService, 
				scanRepairViewModel, fileShredderViewModel, uninstallViewModel, tuneupGroupViewModel, startupOptimizerViewModel);

			UpdateSettingsViewModel = new AppUpdateSettingsViewModel(applicationSettings, statisticsEngine, logger, userInteractionService, reminderService);
			// This is the same command instance as the settings child's SaveCommand, so executing
			// or querying either one acts on that child.
			SaveSettingsCommand = UpdateSettingsViewModel.SaveCommand;
		}

		#endregion
	}
}
