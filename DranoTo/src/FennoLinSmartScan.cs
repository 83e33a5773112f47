/*
 * Runs as a Windows service that scans the logged-on user's junk files, browser caches and
 * tracking cookies once a day, and may then launch a results popup in that user's session. OnStart
 * builds the Autofac container through Bootstrapper and starts RunAsync. RunAsync waits until 24
 * hours have passed since the LastSmartScan time stored in the user's registry, then calls
 * ScheduleTimer once directly and again from a daily timer. ScheduleTimer resolves services from
 * the container, runs the file and application scanners, totals their FileFix results and decides
 * whether to start FennoLinUpdater.exe. Because the service runs as LocalSystem, every per-user
 * value is read from HKEY_USERS: the logged-on user is found first and then matched to a SID
 * through USERDOMAIN\USERNAME in that SID's Volatile Environment key.
 */
using CommonServiceLocator;
using Services;
using Services.AppScanner;
using Services.Definitions;
using Services.Infrastructure;
using Services.Interfaces;
using Services.Interfaces.AppScanner;
using Services.Models;
using Services.Rules;
using Services.Settings;
using Services.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Win32;
using Autofac;
using System.IO;
using System.Diagnostics;

namespace DranoTo
{
    partial class FennoLinSmartScan : ServiceBase
    {
        /// <summary>
        /// Returns the session ID attached to the physical console; GetLoggedUserByUserSession
        /// compares it with the session of each explorer process.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern uint WTSGetActiveConsoleSessionId();

        public FennoLinSmartScan()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bootstrapper.Run must come first, because every later step resolves its services through
        /// ServiceLocator.Current. RunAsync is started without being awaited, so OnStart hands the
        /// work to a thread-pool thread and returns.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            var bootstrapper = new Bootstrapper();
            bootstrapper.Run();

            CrashReporter.Init("https://YOUR_SENTRY_KEY@crash-reports.example/5");
            
            this.RunAsync();
        }

        protected override void OnStop()
        {
        }

        /// <summary>
        /// Performs the initial wait on a thread-pool thread and then starts the daily cycle.
        /// Example: a stored LastSmartScan that is 20 hours old gives a 4-hour sleep before the
        /// first scan. A missing setting is stored as now, which gives a full 24-hour wait. A value
        /// that is unparsable or 0 leaves lastScan at DateTime.MinValue, so there is no wait.
        /// </summary>
        Task RunAsync()
        {
            return Task.Run(() =>
            {
                DateTime lastScan = DateTime.MinValue;
                // The setting holds DateTime ticks as a decimal string; it is written here and at
                // the start of each ScheduleTimer cycle.
                string lastSmartScan = GetFennoLinSetting("LastSmartScan");
                if (lastSmartScan != null)
                {
                    long counterValue = 0;
                    long.TryParse(lastSmartScan, out counterValue);
                    if (counterValue != 0)
                        lastScan = new DateTime(counterValue);
                }
                else
                {
                    lastScan = DateTime.Now;
                    SetFennoLinSetting("LastSmartScan", lastScan.Ticks.ToString());
                }
                TimeSpan elapsed = DateTime.Now - lastScan;
                if (elapsed.TotalHours < 24)
                {
                    Thread.Sleep((int)TimeSpan.FromHours(24 - elapsed.TotalHours).TotalMilliseconds);
                }

                // The timer fires every 24 hours from this point. The direct call below runs the
                // first scan on this thread right away instead of waiting for the first tick.
                System.Timers.Timer t = new System.Timers.Timer(TimeSpan.FromDays(1).TotalMilliseconds);
                t.Start();
                t.Elapsed += new ElapsedEventHandler(ScheduleTimer);
                ScheduleTimer(null, null);
            });
        }


        /// <summary>
        /// Performs one full scan cycle. Because it is async void, callers cannot await it, and any
        /// exception inside the try goes to CrashReporter.ReportIgnoreSettings instead of escaping
        /// to the timer. The early returns further down end the cycle without a popup, after
        /// LastSmartScan and the results log line have already been written.
        /// </summary>
        async void ScheduleTimer(object sender, ElapsedEventArgs e)
        {
            List<FileFix> errors = new List<FileFix>();
            CancellationTokenSource cts = new CancellationTokenSource();

            try
            {
                var container = ServiceLocator.Current.GetInstance<IContainer>();
                ILog logger = container.Resolve<ILog>();
                // SmartScanLog.txt is configured only when the user's setting is exactly "1"; if
                // the setting is missing, no log file is configured.
                if (GetFennoLinSetting("IsLogReportsEnabled") == "1")
                {
                    logger.ConfigLogger("SmartScanLog.txt");
                }

                // The time is stored at the start of the cycle, so a restarted service measures
                // its 24-hour wait from when this scan began, even if the scan later fails.
                SetFennoLinSetting("LastSmartScan", DateTime.Now.Ticks.ToString());

                // These static paths are set before any scanner is created; each getter returns an
                // empty string when the logged-on user cannot be matched to a SID.
                GenericFileScanUtils.CURRENT_USER = GetCurrentLoggedUserRootFolder();
                RecycleBinUtils.CURRENT_USER_RECYCLEBIN_PATH = GetCurrentLoggedUserRecyclebinPath();

                // A factory is resolved so that a fresh IFileScanner can be created and then
                // disposed within this cycle.
                var fileScannerFactory = container.Resolve<Func<IFileScanner>>();

                IRulesEngine rulesEngin = container.Resolve<IRulesEngine>();
                // Rules must be loaded before the file scan, which takes its rule list from
                // GetActiveFileRules.
                await rulesEngin.Load();

                // The cache and tracking-cookie options are switched on for every browser, and
                // includeKnownIssues is false for the registry and all browser sections.
                var scannerSettings = new ScannerSettings(logger)
                {
                    RegistryErrors = new RegistryScanSections(includeKnownIssues: false),
                    Chrome = new ChromeScanOptions(includeKnownIssues: false)
                    {
                        IsChromeTrackingCookiesEnabled = true,
                        IsChromeInternetCacheEnabled = true
                    },
                    Edge = new EdgeScanOptions(includeKnownIssues: false)
                    {
                        IsEdgeInternetCacheEnabled = true,
                        IsEdgeTrackingCookiesEnabled = true
                    },
                    Firefox = new FirefoxScanOptions(includeKnownIssues: false)
                    {
                        IsFirefoxInternetCacheEnabled = true,
                        IsFirefoxTrackingCookiesEnabled = true
                    },
                    InternetExplorer = new InternetExplorerScanOptions(includeKnownIssues: false)
                    {
                        IsIETrackingCookiesEnabled = true,
                        IsIETemporaryFilesEnabled = true
                    },
                    Opera = new OperaScanOptions(includeKnownIssues: false)
                    {
                        IsOperaInternetCacheEnabled = true,
                        IsOperaTrackingCookiesEnabled = true
                    },
                    progressStatus = new ScanProgressStatus()
                    {
                        liveStatistics = new UsageStatisticsUtils(logger)
                    }
                };

                using (var fileScanner = fileScannerFactory()) { errors.AddRange(await fileScanner.Scan(scannerSettings, rulesEngin.GetActiveFileRules(), cts.Token)); }

                #region app scanning
                IAppScannerService scanner = container.Resolve<IAppScannerService>();
                // App scan results arrive only through this event. Only the errors of the
                // ScanCompleted event that are FileFix instances are added, so other fix types
                // never reach the summary.
                scanner.AppScanProgressUpdated += (ss, ee) =>
                {
                    if (ee.Type == AppScanProgressEventTpye.ScanCompleted)
                    {
                        errors.AddRange(
                            ee.Errors.Where(err => err as FileFix != null)
                                .Select(err => (err as FileFix))
                                .ToList());
                    }
                };
                await scanner.ScanApplications(scanner.GetApplicationsToScan(), cts.Token);
                #endregion

                #region summary of smart scan
                // Totals the combined results. Errors of the listed tracking-cookie types add
                // their file counts to nTrackerCount, and every other FileFix adds its size in
                // bytes to nJunkSize.
                ulong nJunkSize = 0;
                uint nTrackerCount = 0;
                foreach (FileFix err in errors)
                {
                    #region find tracker issues
                    if (err.ErrorType == ErrorTypes.ChromeTrackingCookiesFiles ||
                        err.ErrorType == ErrorTypes.FirefoxTrackingCookiesfiles ||
                        err.ErrorType == ErrorTypes.IETrackingCookiesFiles ||
                        err.ErrorType == ErrorTypes.OperaTrackingCookiesFiles ||
                        err.ErrorType == ErrorTypes.EdgeTrackingCookiesFiles ||
                        err.ErrorType == ErrorTypes.TrackingCookies_CookieCleaner ||
                        err.ErrorType == ErrorTypes.TrackingCookies_Eraser ||
                        err.ErrorType == ErrorTypes.TrackingCookies_Shredder
                        )
                    {
                        nTrackerCount += err.nFilesNumber;
                    }
                    #endregion

                    #region find junk files / space issues
                    else
                    {
                        nJunkSize += err.nFileSize;
                    }
                    #endregion
                }
                // Converts bytes to binary gigabytes. Example: 1610612736 bytes gives 1.5, which
                // passes the 1 GB threshold below.
                double nJunkGB = (double)nJunkSize / 1024 / 1024 / 1024;
                logger.Info(string.Format("[SMART SCAN] Results: Junk (GBs): {0}, Trackers (count): {1}", nJunkGB.ToString("N2"), nTrackerCount));
                #endregion

                SubscriptionUtils subscriptionUtils = new SubscriptionUtils();
                subscriptionUtils.getRegistrationStatus("", false);
                // A popup is considered only with at least 1 GB of junk or more than 100 trackers.
                // Example: 0.4 GB with 101 trackers qualifies; 0.9 GB with 100 trackers does not.
                if ((nJunkGB >= 1 || nTrackerCount > 100))
                {
                    // Without an install path the updater cannot be located, so the cycle ends
                    // here.
                    string fennolin_folder = RegistryUtils.GetFennoLinInstallPath();
                    if (String.IsNullOrEmpty(fennolin_folder))
                        return;

                    var installedDate = RegistryUtils.GetAppInstallDate();
                    var elapsedDaysSinceInstall = (DateTime.Now.Date - installedDate).Days;
                    // The install day itself gives no popup, the following day does, and after
                    // that only every tenth day does. Example: days 10 and 20 pass, while day 15
                    // returns because 15 % 10 is 5.
                    switch (elapsedDaysSinceInstall)
                    {
                        case 0:
                            return;

                        case 1:
                            break;

                        default:
                            if (elapsedDaysSinceInstall % 10 != 0)
                            {
                                return;
                            }
                            break;
                    }


                    // The popup requires DisableScanNotifications to be exactly "0", so a missing
                    // value blocks it. IsSmartScanPopupEnabled works the other way:
                    // ShouldShowPopup treats a missing value as enabled.
                    if (GetFennoLinSetting("DisableScanNotifications") == "0"
                        && ShouldShowPopup())
                    {
                        logger.Info("[SMART SCAN] Results: Showing Smart Scan popup");
                        // Starts the updater through ProcessExtensions.StartProcessAsCurrentUser.
                        // The command line repeats the executable path as its first token, then
                        // passes the raw junk byte count and the tracker count rather than the
                        // rounded GB figure.
                        ProcessExtensions.StartProcessAsCurrentUser(Path.Combine(fennolin_folder, "FennoLinUpdater.exe"),
                            Path.Combine(fennolin_folder, "FennoLinUpdater.exe") + string.Format(" --smartscan --smjunk {0} --smtrackers {1}", nJunkSize, nTrackerCount));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures anywhere in the cycle, including service resolution and registry
                // access, end up here, and the timer keeps running for the next day's tick.
                CrashReporter.ReportIgnoreSettings(ex);
            }
        }

        /// <summary>
        /// True only when the popup setting is "1" or missing and neither a FennoLinUpdater nor a
        /// FennoLin process is running, so no popup is started while either is open.
        /// </summary>
        private bool ShouldShowPopup()
        {
            string showPopup = GetFennoLinSetting("IsSmartScanPopupEnabled");
            if (showPopup == null)
                showPopup = "1";
            return isProcessActive("FennoLinUpdater") == false
                                    && isProcessActive("FennoLin") == false
                                    && showPopup == "1";
        }

        private string GetCurrentlyLoggedUser()
        {
            var container = ServiceLocator.Current.GetInstance<IContainer>();
            var logger = container.Resolve<Services.Interfaces.ILog>();
            logger.Info("### GetCurrentlyLoggedUser called");
            string userBySession = GetLoggedUserByUserSession();
            if (userBySession != null)
            {
                logger.Info("### GetLoggedUserByUserSession is NOT null");
                logger.Info("### userBySession = " + userBySession);
                return userBySession;
            }
            logger.Warn("### GetLoggedUserByUserSession is null");

            string userByWMI = GetLoggedUserByWMI();
            // WMI names that contain "authority" in any letter case, such as NT AUTHORITY
            // accounts, are rejected and the registry source is tried next.
            if (userByWMI != null && userByWMI.ToLower().Contains("authority") == false)
            {
                logger.Info("### GetLoggedUserByWMI is NOT null");
                logger.Info("### userByWMI = " + userByWMI);
                return userByWMI;
            }
            logger.Info("### GetLoggedUserByWMI is null");

            string userByRegistry = GetLoggedUserByRegisty();
            if (userByRegistry != null)
            {
                logger.Info("### GetLoggedUserByRegistry is NOT null");
                logger.Info("### userByRegistry = " + userByRegistry);
                return userByRegistry;
            }
            logger.Info("### GetLoggedUserByRegistry is null");

            logger.Info("### Logged in user NOT found");

            return null;
        }

        private string GetLoggedUserByUserSession()
        {
            var container = ServiceLocator.Current.GetInstance<IContainer>();
            var logger = container.Resolve<Services.Interfaces.ILog>();
            logger.Info("### GetLoggedUserByUserSession called");
            try
            {
                // Process names are matched case-insensitively by substring, so any process whose
                // name contains explorer is a candidate; the first one found in the console
                // session wins.
                List<Process> processes = Process.GetProcesses().Where(p => p.ProcessName.ToLower().Contains("explorer")).ToList();
                uint activeSessionId = WTSGetActiveConsoleSessionId();
                foreach (Process proc in processes)
                {
                    logger.Info(string.Format("### process id: {0}, process session id: {1}, active session id: {2}", proc.Id, proc.SessionId, activeSessionId));
                    if (proc.SessionId == activeSessionId)
                        return GetProcessOwner(proc.Id);
                }
            }
            catch (Exception e)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Reads UserName from the first Win32_ComputerSystem instance. An empty result makes First
        /// throw, and the catch turns that into null, just as it does for any other WMI failure.
        /// </summary>
        private string GetLoggedUserByWMI()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem"))
                using (var collection = searcher.Get())
                    return (string)collection.Cast<ManagementBaseObject>().First()["UserName"];
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first SID, in GetSubKeyNames order, whose Volatile Environment has both
        /// USERDOMAIN and USERNAME. When several user hives are loaded, this need not be the
        /// console user.
        /// </summary>
        private string GetLoggedUserByRegisty()
        {
            var container = ServiceLocator.Current.GetInstance<IContainer>();
            var logger = container.Resolve<Services.Interfaces.ILog>();
            logger.Info("### GetLoggedUserByRegisty called");
            try
            {
                using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
                {
                    var sids = usersKey.GetSubKeyNames();
                    foreach (var sid in sids)
                    {
                        logger.Info("### user: " + sid);
                        using (RegistryKey sessionKey = usersKey.OpenSubKey(sid + "\\Volatile Environment", false))
                        {
                            if (sessionKey == null)
                                continue;

                            string domain = sessionKey.GetValue("USERDOMAIN") as string;
                            string username = sessionKey.GetValue("USERNAME") as string;
                            if (string.IsNullOrEmpty(domain) == false && string.IsNullOrEmpty(username) == false)
                            {
                                return domain + @"\" + username;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Finds the SID whose Volatile Environment names the logged-on user. It returns HOMEDRIVE
        /// joined with HOMEPATH if that directory exists, otherwise USERPROFILE if that exists.
        /// Example: HOMEDRIVE "C:" and HOMEPATH "\Users\name" give "C:\Users\name". It returns an
        /// empty string when no SID matches or neither folder exists.
        /// </summary>
        private string GetCurrentLoggedUserRootFolder()
        {
            string combinedUsername = GetCurrentlyLoggedUser();
            using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
            {
                var sids = usersKey.GetSubKeyNames();
                foreach (string sid in sids)
                {
                    using (RegistryKey sessionKey = usersKey.OpenSubKey(sid + "\\Volatile Environment", false))
                    {
                        if (sessionKey == null)
                            continue;

                        string domain = sessionKey.GetValue("USERDOMAIN") as string;
                        string username = sessionKey.GetValue("USERNAME") as string;
                        if (string.IsNullOrEmpty(domain) == false && string.IsNullOrEmpty(username) == false)
                        {
                            if (domain + "\\" + username == combinedUsername)
                            {
                                string homedrive = sessionKey.GetValue("HOMEDRIVE") as string;
                                string homepath = sessionKey.GetValue("HOMEPATH") as string;
                                if (Directory.Exists(homedrive + homepath))
                                {
                                    return homedrive + homepath;
                                }
                                else
                                {
                                    string userprofile = sessionKey.GetValue("USERPROFILE") as string;
                                    if (Directory.Exists(userprofile))
                                    {
                                        return userprofile;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Matches the logged-on user to a SID in the same way and builds that SID's folder under
        /// $Recycle.Bin, always on drive C. It returns an empty string when no SID matches.
        /// </summary>
        private string GetCurrentLoggedUserRecyclebinPath()
        {
            string combinedUsername = GetCurrentlyLoggedUser();
            using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
            {
                var sids = usersKey.GetSubKeyNames();
                foreach (string sid in sids)
                {
                    using (RegistryKey sessionKey = usersKey.OpenSubKey(sid + "\\Volatile Environment", false))
                    {
                        if (sessionKey == null)
                            continue;

                        string domain = sessionKey.GetValue("USERDOMAIN") as string;
                        string username = sessionKey.GetValue("USERNAME") as string;
                        if (string.IsNullOrEmpty(domain) == false && string.IsNullOrEmpty(username) == false)
                        {
                            if (domain + "\\" + username == combinedUsername)
                            {
                                return @"C:\$Recycle.Bin\" + sid;
                            }
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Reads a per-user setting from the key found by GetCurrentLoggedUserFennoLinRegistry.
        /// Only string values come back, so a missing key, a missing value or a non-string value
        /// all give null. Each call repeats the full lookup of the logged-on user.
        /// </summary>
        private string GetFennoLinSetting(string settingName)
        {
            string fennolinSubkey = GetCurrentLoggedUserFennoLinRegistry();
            if (fennolinSubkey == null)
                return null;

            using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
            {
                using (RegistryKey fennolinKey = usersKey.OpenSubKey(fennolinSubkey, false))
                {
                    if (fennolinKey != null)
                    {
                        string setting = fennolinKey.GetValue(settingName) as string;
                        if (setting != null)
                            return setting;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Opens the same key with write access and stores the value as a string; when no key is
        /// found, the call does nothing.
        /// </summary>
        private void SetFennoLinSetting(string settingName, string value)
        {
            string fennolinSubkey = GetCurrentLoggedUserFennoLinRegistry();
            if (fennolinSubkey == null)
                return;

            using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
            {
                using (RegistryKey fennolinKey = usersKey.OpenSubKey(fennolinSubkey, true))
                {
                    if (fennolinKey != null)
                    {
                        fennolinKey.SetValue(settingName, value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the path of the FennoLin key relative to HKEY_USERS, ready for
        /// usersKey.OpenSubKey. If the logged-on user's SID has Software\FennoLin, that path is
        /// returned at once. Otherwise the path from the last SID with a Volatile Environment that
        /// has the key is kept as a fallback, and the result is null when no such SID has it.
        /// </summary>
        private string GetCurrentLoggedUserFennoLinRegistry()
        {
            string combinedUsername = GetCurrentlyLoggedUser();
            string result = null;
            using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
            {
                var sids = usersKey.GetSubKeyNames();
                foreach (string sid in sids)
                {
                    using (RegistryKey sessionKey = usersKey.OpenSubKey(sid + "\\Volatile Environment", false))
                    {
                        if (sessionKey == null)
                            continue;

                        string domain = sessionKey.GetValue("USERDOMAIN") as string;
                        string username = sessionKey.GetValue("USERNAME") as string;
                        if (string.IsNullOrEmpty(domain) == false && string.IsNullOrEmpty(username) == false)
                        {
                            if (domain + "\\" + username == combinedUsername)
                            {
                                using (RegistryKey fennolinKey = usersKey.OpenSubKey(sid + "\\Software" + @"\FennoLin", false))
                                {
                                    // Name holds the full path, such as
                                    // HKEY_USERS\<sid>\Software\FennoLin; removing the
                                    // 11-character "HKEY_USERS\" prefix leaves a path relative to
                                    // usersKey.
                                    if (fennolinKey != null)
                                        return fennolinKey.Name.Substring(11, fennolinKey.Name.Length - 11);
                                }
                            }
                        }
                    }

                    // Runs for every SID that passed the Volatile Environment check, including a
                    // matching SID that lacked the key; continue keeps the loop going, so a later
                    // SID overwrites result.
                    using (RegistryKey fennolinKey = usersKey.OpenSubKey(sid + "\\Software" + @"\FennoLin", false))
                    {
                        if (fennolinKey != null)
                        {
                            result = fennolinKey.Name.Substring(11, fennolinKey.Name.Length - 11);
                            continue;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Compares ProcessName exactly and case-sensitively, without the .exe extension. If
        /// enumeration throws, the value found so far is returned, which is normally false.
        /// </summary>
        private bool isProcessActive(string processName)
        {
            bool isExsit = false;
            try
            {
                foreach (Process proc in Process.GetProcesses())
                {
                    if (proc.ProcessName == processName)
                    {
                        isExsit = true;
                        break;
                    }
                }
            }
            catch (Exception e) { }

            return isExsit;
        }

        /// <summary>
        /// Queries WMI for the process and invokes its GetOwner method, which fills argList with
        /// the user name and then the domain and returns 0 on success.
        /// </summary>
        private string GetProcessOwner(int processId)
        {
            string query = "Select * From Win32_Process Where ProcessID = " + processId;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            using (ManagementObjectCollection processList = searcher.Get())
            foreach (ManagementObject obj in processList)
            {
                string[] argList = new string[] { string.Empty, string.Empty };
                int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                if (returnVal == 0)
                {
                    // return DOMAIN\user
                    return argList[1] + "\\" + argList[0];
                }
            }

            // Null, so GetCurrentlyLoggedUser falls back to WMI and the registry.
            return null;
        }
    }
}
