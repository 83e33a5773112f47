/*
 * Drives a three-page shredding screen (options, progress, results), with the visible page chosen
 * by three flags. The constructor lists shreddable drives, marks SSD and system drives, fills the
 * pass and operation choices, and subscribes to the service's progress event. Starting awaits the
 * service with the selected drives, the chosen operation and pass type, and a cancellation token.
 * Progress events feed the bound fields and collect the names of finished drives. Cancelling
 * cancels the token, waits for the service, then lists the selected drives that were not reported
 * finished. Auto shred applies a drive and options read from the registry before starting.
 */
#region Using Directives

using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Services;
using Services.Definitions;
using Services.DriveShredder;
using Services.Interfaces;
using Services.Interfaces.DriveShredder;
using Services.Interfaces.HardwareMonitor;
using Services.Utils;
using FennoLin.Views;

#endregion

namespace FennoLin.ViewModels.DriveShredder
{
	#region DriveShredderViewModel Class 

	public class DriveShredderViewModel : BindableBase
	{
		#region Data members

		private bool _isResultsSelected;

		private bool _isProgressSelected;

		private bool _isOptionsSelected;

		private ShredOperation _shredOperationType;

		private Dictionary<ShredOperation, string> _shredOperationTypes;

		private ShredType _fileDeleteOption;
		
		private List<DriveForShredViewModel> _drives;

		private ObservableCollection<string> _shreddedDrives;

		private ObservableCollection<string> _nonShreddedDrives;

		private Dictionary<ShredType, string> _fileDeleteOptions;

		private string _eta;

		private int _totalDrives;

		private int _currentDrive;

		private double _stageProgress;

		private string _stage;
		
		private string _fileOrMessage;

		private string _currentDriveLabel;

		private bool _isCancellationInProgress;

		private IDriveShredderService _driveShredderService;

		/// <summary>
		/// A new one is created on each start; cancel signals the current one.
		/// </summary>
		private CancellationTokenSource _ctsScan;

		private bool _isNoShredLabelVisible;

		private bool _isNoCanceledShredLabelVisible;

		#endregion

		#region Constructors

		public DriveShredderViewModel(IDriveShredderService driveShredderService, IHardwareMonitorService hardwareMonitorService)
		{
			ShreddedDrives = new ObservableCollection<string>();
			NonShreddedDrives = new ObservableCollection<string>();

			// For example, a system folder at C:\Windows\System32 gives the root C:\, which is
			// compared below with each drive's first path.
			string systemDriveRoot = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));

			// Each drive view model gets this view model as its parent. Drives is a plain List and
			// its setter is private, so bindings are notified only when the whole list is
			// assigned.
			Drives = PCUtils.GetDrivesForShredding().Select(d => new DriveForShredViewModel(d, this)).ToList();
			Drives.ForEach(d =>
			{
				d.IsSSD = hardwareMonitorService.IsDriveSSD(d.Drive + ":");
				d.IsSystem = d.Paths[0] == systemDriveRoot;
			});

			_fileDeleteOptions = new Dictionary<ShredType, string>();

			// Keys are the pass types passed to the service; values are only the text shown for
			// each choice. NoPass is the default.
			_fileDeleteOptions.Add(ShredType.NoPass, "3 Overwrites");
			_fileDeleteOptions.Add(ShredType.RandomPass, "7 Overwrites");
			_fileDeleteOptions.Add(ShredType.NSA, "35 Overwrites");

			FileDeleteOption = ShredType.NoPass;

			_shredOperationTypes = new Dictionary<ShredOperation, string>();
			_shredOperationTypes.Add(ShredOperation.ShredFreeSpace, "Shred empty space only");

			// Checked once, right after the drives are built. The full-drive choice is offered
			// only if no selected drive is the system drive at that moment, and later selection
			// changes don't revisit it.
			if (!Drives.Any(d => d.IsSelected && d.IsSystem))
			{
				_shredOperationTypes.Add(ShredOperation.ShredDriveCompletly, "Shred full drive");
			}

			// The screen defaults to free-space shredding on the options page.
			ShredOperationType = ShredOperation.ShredFreeSpace;
			IsOptionsSelected = true;
			_driveShredderService = driveShredderService;
			// Progress events arrive at DriveShredderProgressUpdated for the life of this object.
			_driveShredderService.DriveShredderProgressUpdated += DriveShredderProgressUpdated;
		}

		#endregion

		#region Properties

		public List<DriveForShredViewModel> Drives
		{
			get => _drives;
			private set => SetProperty(ref _drives, value);
		}

		public ObservableCollection<string> ShreddedDrives
		{
			get => _shreddedDrives;
			set => SetProperty(ref _shreddedDrives, value);
		}

		public ObservableCollection<string> NonShreddedDrives
		{
			get => _nonShreddedDrives;
			set => SetProperty(ref _nonShreddedDrives, value);
		}

		public Dictionary<ShredType, string> FileDeleteOptions
		{
			get => _fileDeleteOptions;
			set => SetProperty(ref _fileDeleteOptions, value);
		}

		public ShredType FileDeleteOption
		{
			get => _fileDeleteOption;
			set => SetProperty(ref _fileDeleteOption, value);
		}

		public ShredOperation ShredOperationType
		{
			get => _shredOperationType;
			set => SetProperty(ref _shredOperationType, value);
		}

		public Dictionary<ShredOperation, string> ShredOperationTypes
		{
			get => _shredOperationTypes;
			set => SetProperty(ref _shredOperationTypes, value);
		}

		public bool IsOptionsSelected
		{
			get => _isOptionsSelected;
			set => SetProperty(ref _isOptionsSelected, value);
		}

		public bool IsProgressSelected
		{
			get => _isProgressSelected;
			set => SetProperty(ref _isProgressSelected, value);
		}

		public bool IsResultsSelected
		{
			get => _isResultsSelected;
			set => SetProperty(ref _isResultsSelected, value);
		}

		public int CurrentDrive
		{
			get => _currentDrive;
			set => SetProperty(ref _currentDrive, value);
		}

		public int TotalDrives
		{
			get => _totalDrives;
			set => SetProperty(ref _totalDrives, value);
		}

		public double StageProgress
		{
			get => _stageProgress;
			set => SetProperty(ref _stageProgress, value);
		}

		public string Stage
		{
			get => _stage;
			set => SetProperty(ref _stage, value);
		}

		public string FileOrMessage
		{
			get => _fileOrMessage;
			set => SetProperty(ref _fileOrMessage, value);
		}

		public string CurrentDriveLabel
		{
			get => _currentDriveLabel;
			set => SetProperty(ref _currentDriveLabel, value);
		}

		public string ETA
		{
			get => _eta;
			set => SetProperty(ref _eta, value);
		}

		public bool IsCancellationInProgress
		{
			get => _isCancellationInProgress;
			set => SetProperty(ref _isCancellationInProgress, value);
		}

		public bool IsNoShredLabelVisible
		{
			get => _isNoShredLabelVisible;
			set => SetProperty(ref _isNoShredLabelVisible, value);
		}

		public bool IsNoCanceledShredLabelVisible
		{
			get => _isNoCanceledShredLabelVisible;
			set => SetProperty(ref _isNoCanceledShredLabelVisible, value);
		}

		public bool IsAutoShred { get; set; }
		#endregion

		#region Commands

		private DelegateCommand _startShreddingCommand;
		/// <summary>
		/// Created on first access and cached, so the same instance is always returned and
		/// RaiseCanExecuteChanged reaches the bound control.
		/// </summary>
		public DelegateCommand StartShreddingCommand => _startShreddingCommand ?? (_startShreddingCommand = new DelegateCommand(ExecuteStartShreddingCommand, CanExecuteStartShreddingCommand));

		private async void ExecuteStartShreddingCommand()
		{
			// Only a full-drive operation asks for confirmation. Any dialog result other than 0
			// ends the method before any state changes.
			if (_shredOperationType == ShredOperation.ShredDriveCompletly)
			{
				var result = FennolinMessageBox.ShowDialog(
					"Start Shredding", 
					"This action will completely shred all items on the drive selected and nothing will be recoverable.",
					"Do you want to start shredding?", 
					FennoLinMessageBoxType.OKCancel, 
					"Shred Drive", 
					false, 
					false, 
					"", null, 600, 265, TextAlignment.Center, "Cancel", null);
				if (result != 0) { return; }
			}

			// The global idle flag stays false until shredding returns here or a cancel finishes.
			Constants.APP_IDLE = false;

			// A new token source per run means a cancel from an earlier run does not affect this
			// one. The result lists are emptied for the new run.
			_ctsScan = new CancellationTokenSource();
			ShreddedDrives.Clear();
			NonShreddedDrives.Clear();

			ETA = "-";

			IsOptionsSelected = false;
			IsProgressSelected = true;
			// Both empty-result labels start visible; the first finished drive hides one, and a
			// cancel recomputes the other.
			IsNoShredLabelVisible = true;
			IsNoCanceledShredLabelVisible = true;

			// The method yields here, so callers such as the auto shred command continue while
			// shredding runs. The results page shows once the service's task completes, including
			// after a cancel.
			await _driveShredderService.StartDriveShredding(
				Drives.Where(d => d.IsSelected).Select(d => d.DriveInfo).ToList(),
				ShredOperationType,
				this.FileDeleteOption,
				_ctsScan.Token);

			IsProgressSelected = false;
			IsResultsSelected = true;
			Constants.APP_IDLE = true;
		}

		private bool CanExecuteStartShreddingCommand()
		{
			// Needs at least one selected drive. CanExecuteChanged must be raised after selection
			// changes for the button state to follow.
			return Drives.Any(d => d.IsSelected);
		}

		private DelegateCommand _cancelShreddingCommand;
		public DelegateCommand CancelShreddingCommand => _cancelShreddingCommand ?? (_cancelShreddingCommand = new DelegateCommand(ExecuteCancelShreddingCommand, CanExecuteCancelShreddingCommand));

		private async void ExecuteCancelShreddingCommand()
		{
			// The results page shows at once, while the service is still stopping.
			IsOptionsSelected = false;
			IsProgressSelected = false;
			IsResultsSelected = true;

			// The flag disables the done command until the cancel completes;
			// RaiseCanExecuteChanged after each change makes the button reread it.
			IsCancellationInProgress = true;
			_ctsScan.Cancel();
			DoneShreddingCommand.RaiseCanExecuteChanged();
			await _driveShredderService.CancelDriveShredding();
			
			// Lists the selected drives whose DisplayName was not reported finished. Matching is
			// by string, so a drive counts as shredded only if the name the service reported
			// equals its DisplayName. For example, if D and E are selected and only D finished, E
			// is listed.
			NonShreddedDrives = new ObservableCollection<string>(Drives.Where(d => d.IsSelected && !ShreddedDrives.Contains(d.DisplayName)).Select(d => d.DisplayName).ToList());
			IsNoCanceledShredLabelVisible = NonShreddedDrives.Count == 0;

			IsCancellationInProgress = false;
			Constants.APP_IDLE = true;
			DoneShreddingCommand.RaiseCanExecuteChanged();
		}

		private bool CanExecuteCancelShreddingCommand()
		{
			return true;
		}

		private DelegateCommand _doneShreddingCommand;
		public DelegateCommand DoneShreddingCommand => _doneShreddingCommand ?? (_doneShreddingCommand = new DelegateCommand(ExecuteDoneShreddingCommand, CanExecuteDoneShreddingCommand));

		private void ExecuteDoneShreddingCommand()
		{
			// Returns to the options page; the result lists stay filled until the next start
			// clears them.
			IsOptionsSelected = true;
			IsProgressSelected = false;
			IsResultsSelected = false;
		}

		private bool CanExecuteDoneShreddingCommand()
		{
			return !IsCancellationInProgress;
		}

		private DelegateCommand _autoShredCommand;
		public DelegateCommand AutoShredCommand => _autoShredCommand ?? (_autoShredCommand = new DelegateCommand(ExecuteAutoShredCommand, CanExecuteAutoShredCommand));

		private void ExecuteAutoShredCommand()
		{
			// Runs only when IsAutoShred is set and the registry names a listed drive. The flag is
			// cleared only after a start, so this command won't start again until the flag is set
			// again. A full-drive operation still shows the confirmation dialog.
			if (IsAutoShred && SetAutoShredValues())
			{
				StartShreddingCommand.Execute();
				IsAutoShred = false;
			}
			// Refreshes all three buttons, since SetAutoShredValues may have selected a drive.
			StartShreddingCommand.RaiseCanExecuteChanged();
			CancelShreddingCommand.RaiseCanExecuteChanged();
			DoneShreddingCommand.RaiseCanExecuteChanged();
		}

		private bool CanExecuteAutoShredCommand()
		{
			return true;
		}
		#endregion

		#region Events

		private void DriveShredderProgressUpdated(object sender, DriveShredderProgressEventArgs e)
		{
			CurrentDrive = e.CurrentDrive;
			TotalDrives = e.TotalDrives;
			StageProgress = e.StageProgress;
			Stage = e.Stage;
			FileOrMessage = e.FileNameOrMessage;
			CurrentDriveLabel = e.DriveName;
			
			// A value of -1 means no estimate, so ETA keeps its last value, which is "-" right
			// after a start.
			if (e.EtaMS != -1)
			{
				// Whole hours lead, so 3,700,000 ms (1 h 1 min 40 s) shows as "01:01:40".
				TimeSpan eta = TimeSpan.FromMilliseconds(e.EtaMS);
				ETA = string.Format("{0:00}:{1:mm\\:ss}", (int)eta.TotalHours, eta);
			}

			// A drive counts as shredded only when this exact stage text arrives; the list is
			// updated on the UI thread because the collection is bound, with the label of this
			// report, since a later one may change CurrentDriveLabel before the action runs.
			if (Stage == DriveShredderService.FinishedStage)
			{
				string shreddedDriveLabel = e.DriveName;
				Application.Current.Dispatcher.BeginInvoke((Action)(() => {
					ShreddedDrives.Add(shreddedDriveLabel);
					IsNoShredLabelVisible = false;
				}));
			}
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Reads the drive name, pass type and operation from the registry, casting the two
		/// integers to their enums. If no drive's DisplayName equals the stored name, nothing is
		/// changed and false is returned. A match is selected in addition to any drives already
		/// selected.
		/// </summary>
		private bool SetAutoShredValues()
		{
			string driveName = RegistryUtils.GetRegistryKeyValue<string>("SelectedDrive", false);
			ShredType shredOption = (ShredType)RegistryUtils.GetRegistryKeyValue<int>("DriveShredOption", false);
			ShredOperation shredOperation = (ShredOperation)RegistryUtils.GetRegistryKeyValue<int>("ShredOperationType", false);

			DriveForShredViewModel selectedDrive = Drives.FirstOrDefault(d => d.DisplayName == driveName);

			if (selectedDrive != null)
			{
				selectedDrive.IsSelected = true;
				FileDeleteOption = shredOption;
				ShredOperationType = shredOperation;
				return true;
			}

			return false;
		}

		#endregion
	}

	#endregion

}
