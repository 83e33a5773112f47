/*
 * Drives the scan and repair screen through its steps. ScanAsync first sets the static user and
 * recycle-bin paths that the scanners read, then loads the rules. It runs a file scan and an
 * application scan in turn, collecting both results into one list that replaces Errors before the
 * Detect tab is enabled and selected. IsScanning blocks a second start while a scan runs, and the
 * Detect-tab command becomes available only after the first finished scan.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Services.Interfaces;
using Services.Interfaces.AppScanner;
using Services.Models;
using Services.Rules;
using Services.Settings;
using Services.Utils;
using FennoLin.Interfaces.ViewModels;

namespace FennoLin.ViewModels
{
    /// <summary>
    /// The steps of the scan and repair screen, in the order of its step control and tabs.
    /// </summary>
    public enum RepairStep
    {
        /// <summary>
        /// Each value's number is a tab index (Scan 0, Detect 1, Repair 2), so reordering the
        /// members changes which tab the code selects.
        /// </summary>
        Scan,
        Detect,
        Repair
    }

    /// <summary>
    /// Scans the user's files with the same engine as the smart scan and shows what it found.
    /// </summary>
    public class ScanRepairViewModel : BindableBase, IScanRepairViewModel
    {
        private readonly IRulesEngine _rulesEngine;
        private readonly Func<IFileScanner> _fileScannerFactory;
        private readonly IAppScannerService _appScanner;
        private readonly ILog _logger;
        private bool _isScanning;
        /// <summary>
        /// Starts true so the step tabs work before any scan; ScanAsync turns it off only while
        /// scanning.
        /// </summary>
        private bool _isStepsTabEnabled = true;
        private bool _isDetectTabEnabled;
        private int _selectedTabIndex;
        /// <summary>
        /// Starts empty so bindings have a collection before the first scan; each scan then
        /// replaces it with a new instance instead of refilling it.
        /// </summary>
        private ObservableCollection<FileFix> _errors = new ObservableCollection<FileFix>();

        public ScanRepairViewModel(IRulesEngine rulesEngine, Func<IFileScanner> fileScannerFactory, IAppScannerService appScanner, ILog logger)
        {
            _rulesEngine = rulesEngine;
            _fileScannerFactory = fileScannerFactory;
            _appScanner = appScanner;
            _logger = logger;
            // ObservesProperty re-checks CanExecute whenever IsScanning changes, so the button
            // stays disabled for the whole scan.
            StartScanningCommand = new DelegateCommand(async () => await ScanAsync(), () => !IsScanning).ObservesProperty(() => IsScanning);
            // Available only once a completed scan has set IsDetectTabEnabled, and nothing here
            // clears that flag afterwards.
            SelectMainUIErrorTab = new DelegateCommand(() => SelectedTabIndex = (int)RepairStep.Detect, () => IsDetectTabEnabled)
                .ObservesProperty(() => IsDetectTabEnabled);
        }

        public ICommand StartScanningCommand { get; }

        public ICommand SelectMainUIErrorTab { get; }

        public bool IsScanning
        {
            get { return _isScanning; }
            set { SetProperty(ref _isScanning, value); }
        }

        public bool IsStepsTabEnabled
        {
            get { return _isStepsTabEnabled; }
            set { SetProperty(ref _isStepsTabEnabled, value); }
        }

        public bool IsDetectTabEnabled
        {
            get { return _isDetectTabEnabled; }
            set { SetProperty(ref _isDetectTabEnabled, value); }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set { SetProperty(ref _selectedTabIndex, value); }
        }

        public ObservableCollection<FileFix> Errors
        {
            get { return _errors; }
            set { SetProperty(ref _errors, value); }
        }

        /// <summary>
        /// Scans the rules' files, the recycle bin, every browser and the applications, then shows
        /// the errors on the Detect tab.
        /// </summary>
        public async Task ScanAsync()
        {
            IsScanning = true;
            IsStepsTabEnabled = false;
            try
            {
                // FileScanner and AppScannerService read these statics, so they must be set before
                // either scanner runs.
                GenericFileScanUtils.CURRENT_USER = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string systemDrive = GenericFileScanUtils.SystemDrive;
                // Joins the system drive, "$Recycle.Bin" and the current user's SID string; an
                // empty system drive leaves the path empty.
                RecycleBinUtils.CURRENT_USER_RECYCLEBIN_PATH = systemDrive.Length == 0 ? ""
                    : Path.Combine(systemDrive, "$Recycle.Bin", WindowsIdentity.GetCurrent().User.Value);

                await _rulesEngine.Load();
                var settings = new ScannerSettings(_logger)
                {
                    RegistryErrors = new RegistryScanSections(includeKnownIssues: true),
                    Chrome = new ChromeScanOptions(includeKnownIssues: true),
                    Edge = new EdgeScanOptions(includeKnownIssues: true),
                    Firefox = new FirefoxScanOptions(includeKnownIssues: true),
                    InternetExplorer = new InternetExplorerScanOptions(includeKnownIssues: true),
                    Opera = new OperaScanOptions(includeKnownIssues: true),
                    progressStatus = new ScanProgressStatus { liveStatistics = new UsageStatisticsUtils(_logger) }
                };
                var found = new List<FileFix>();
                // The factory supplies a fresh scanner for each scan, and that scanner is disposed
                // once its results are in.
                using (var fileScanner = _fileScannerFactory())
                    found.AddRange(await fileScanner.Scan(settings, _rulesEngine.GetActiveFileRules(), CancellationToken.None));

                // The app scanner delivers its results only through this event, raised once when
                // it finishes; other event types are ignored.
                EventHandler<AppScanProgressEventArgs> completed = (s, e) =>
                {
                    if (e.Type == AppScanProgressEventTpye.ScanCompleted)
                        found.AddRange(e.Errors.OfType<FileFix>());
                };
                _appScanner.AppScanProgressUpdated += completed;
                // The event fires inside the scan task before that task completes, so after this
                // await the handler has already added the application results to found.
                await _appScanner.ScanApplications(_appScanner.GetApplicationsToScan(), CancellationToken.None);
                _appScanner.AppScanProgressUpdated -= completed;

                Errors = new ObservableCollection<FileFix>(found);
                IsDetectTabEnabled = true;
                SelectedTabIndex = (int)RepairStep.Detect;
            }
            finally
            {
                // Runs even when a scan step throws, so the start button and the step tabs never
                // stay disabled.
                IsScanning = false;
                IsStepsTabEnabled = true;
            }
        }
    }
}
