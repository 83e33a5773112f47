/*
 * Runs a Windows service that polls the installed-program list every fifteen seconds on a worker
 * thread and reacts when a program it has seen before disappears. OnStart builds the container,
 * starts crash reporting and takes a first snapshot. The worker then merges newly seen programs
 * into installedApps, works out which known ones are missing, and handles one missing program per
 * pass. Per-user registry settings, read through GetFennoLinSetting, decide the action: delete the
 * leftover files the scan finds, or launch the updater in the user's session with the findings
 * packed into its command line. The registry helpers find the interactive user's hive through WMI
 * and the Volatile Environment key, and otherwise fall back to any hive that holds the settings
 * key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;
using Services.Utils;
using Services;
using Newtonsoft.Json;
using System.Management;
using Services.Interfaces;
using Services.Model.Uninstaller;
using Services.Uninstaller;
using Services.Models;
using Services.Definitions;
using SharpRaven.Data;
using Services.Infrastructure;


namespace SydeFen
{
    internal partial class FennoLinUninstaller : ServiceBase
    {
        /// <summary>
        /// Runs the polling loop; created and started in OnStart and aborted in OnStop.
        /// </summary>
        System.Threading.Thread worker = null;
        /// <summary>
        /// Created once in OnStart and used by every loop pass, both to list programs and to scan a
        /// missing one.
        /// </summary>
        UninstallerService uninstallerService;
        /// <summary>
        /// Known installed programs; stays empty if the first GetInstalledApps call in OnStart
        /// throws, and the next successful loop pass merges the programs in.
        /// </summary>
        List<InstalledAppModel> installedApps = new List<InstalledAppModel>();

        public FennoLinUninstaller()
        {
            InitializeComponent();
            
        }

        protected override void OnStart(string[] args)
        {
            // Run comes first so the container registrations (logger, popup source, module types)
            // exist before any service code executes.
            Bootstrapper bootstrapper = new Bootstrapper();
            bootstrapper.Run();
            // Crash reporting is set up before the try block below, so a failure while building
            // the first snapshot can already be reported.
            CrashReporter.Init("https://SENTRY_PUBLIC_KEY@sentry.example/4");
            try
            {
                uninstallerService = new UninstallerService();
                // This snapshot is the baseline: only programs present now, or merged in later,
                // can count as uninstalled.
                installedApps = uninstallerService.GetInstalledApps();
            }
            catch (Exception ex)
            {
                ex.Data.Add("Initializing Service", "");
                CrashReporter.ReportIgnoreSettings(ex);
            }

            ThreadStart actionDelegate = () =>
            {
                // Both helpers are created once on the worker thread and reused by every pass.
                FileErrorRepairUtils fileErrorRepairUtils = new FileErrorRepairUtils(new LoggerNLog(), null);

                SubscriptionUtils subscriptionUtils = new SubscriptionUtils();
            
                
                // Never exits on its own. Each pass sleeps 15000 ms first, so the first comparison
                // happens about 15 seconds after start. Any exception in a pass is reported, and
                // the next pass runs after another sleep.
                while (true)
                {
                    Thread.Sleep(15000);
                    try
                    {
                        List<InstalledAppModel> installedAppsList = uninstallerService.GetInstalledApps();

                        // Programs installed after start join the known list, so their later
                        // removal is also detected; Contains keeps a program from being added
                        // twice.
                        foreach (InstalledAppModel app in installedAppsList)
                        {
                            if (!installedApps.Contains(app))
                                installedApps.Add(app);
                        }

                        // Known programs that are absent from the fresh list. Example: known {A,
                        // B, C} and fresh {A, C} give uninstalled {B}.
                        List<InstalledAppModel> uninstalledApps = new List<InstalledAppModel>();
                        foreach (InstalledAppModel app in installedApps)
                        {
                            if (!installedAppsList.Contains(app)) {
                                uninstalledApps.Add(app);
                            }
                        }
                        

                        if (uninstalledApps.Count > 0)
                        {
                            // With no install path, nothing is handled and nothing is removed from
                            // installedApps, so the missing programs stay pending and are retried
                            // on later passes.
                            string fennoLinInstallPath = RegistryUtils.GetFennoLinInstallPath();
                            if (!string.IsNullOrEmpty(fennoLinInstallPath))
                            {
                                // When any hive disables the popup or either process is running,
                                // the program is not scanned. The removal below still drops it, so
                                // it is not handled on a later pass.
                                if (ShouldShowPopup() && !isProcessActive("FennoLinUpdater") && !isProcessActive("FennoLin") )
                                {
                                    // Only the first missing program is processed per pass. The
                                    // others stay in installedApps and are still absent, so later
                                    // passes pick them up. Example: with {B, D} missing, B is
                                    // handled now and D after the next 15-second sleep.
                                    InstalledAppModel targetApp = uninstalledApps.FirstOrDefault();
                                    List<FileFix> fileFixItems = uninstallerService.ScanUninstalledApp(uninstalledApps.FirstOrDefault());

                                    // Files are deleted without asking only when the registration
                                    // is Activated and MonitoringAction is "1" in the user's hive.
                                    // Any other combination falls through to the popup branch.
                                    bool isSubscribed = subscriptionUtils.getRegistrationStatus() == RegistrationResponseTypes.Activated;
                                    string monitoringAction = GetFennoLinSetting("MonitoringAction");

                                    if (isSubscribed && monitoringAction == "1")
                                    {
                                        foreach (FileFix fileFix in fileFixItems)
                                        {
                                            // A failure on one file is reported with the method
                                            // and file name attached, and the remaining items are
                                            // still attempted.
                                            try
                                            {
                                                // A missing FileDeleteOption keeps 0. Non-numeric
                                                // text also gives 0, because TryParse sets the out
                                                // value to 0 when it fails. Example: "2" gives
                                                // (ShredType)2. The setting is re-read for each
                                                // item, so every file triggers a fresh WMI and
                                                // registry lookup.
                                                ShredType shreadingType = 0;
                                                string fileDeleteOption= GetFennoLinSetting("FileDeleteOption");
                                                if (fileDeleteOption != null)
                                                {
                                                    int shreddingMethodId = 0;
                                                    int.TryParse(fileDeleteOption, out shreddingMethodId);
                                                    shreadingType = (ShredType)shreddingMethodId;
                                                }

                                                // Each scan result is mapped into a FileErrorItem
                                                // marked ShouldFix and deleted with the chosen
                                                // shredding type.
                                                fileErrorRepairUtils.genericDeleteFile(new FileErrorItem()
                                                {
                                                    ErrorId = (int)fileFix.ErrorType,
                                                    Issue = "Application Files",
                                                    FileName = fileFix.FileName,
                                                    FolderName = fileFix.FolderName,
                                                    Description = fileFix.ErrDescription,
                                                    Files = fileFix.nFilesNumber + "",
                                                    TotalSize = fileFix.nFileSize,
                                                    FileCount = (int)fileFix.nFilesNumber,
                                                    IncludeSubFolders = fileFix.IncludeSubFolders,
                                                    ShouldFix = true
                                                }, false, shreadingType);
                                                
                                            }
                                            catch (Exception ex)
                                            {
                                                ex.Data.Add("METHOD", "UninstallApps");
                                                ex.Data.Add("FILE", fileFix.FileName);

                                                CrashReporter.Report(ex);
                                            }
                                        }

                                    }
                                    else if (fileFixItems.Count > 0)
                                    {
                                        // The popup payload carries the program's name, size and
                                        // version plus the same item mapping as the delete path.
                                        // No popup is launched when the scan found nothing.
                                        string popupJsonParams = JsonConvert.SerializeObject( new {
                                            name = targetApp.Name,
                                            size = targetApp.Size,
                                            version = targetApp.Version,
                                            items = fileFixItems.Select(fileFix => new FileErrorItem()
                                        {
                                            ErrorId = (int)fileFix.ErrorType,
                                            Issue = "Application Files",
                                            FileName = fileFix.FileName,
                                            FolderName = fileFix.FolderName,
                                            Description = fileFix.ErrDescription,
                                            Files = fileFix.nFilesNumber + "",
                                            TotalSize = fileFix.nFileSize,
                                            FileCount = (int)fileFix.nFilesNumber,
                                            IncludeSubFolders = fileFix.IncludeSubFolders,
                                            ShouldFix = true
                                        }) });
                                        // The Base64 form of the UTF-8 JSON has no spaces or
                                        // quotes, so the whole payload travels as a single
                                        // command-line token.
                                        var param64Bytes = Encoding.UTF8.GetBytes(popupJsonParams);

                                        // The installer sets the service account to LocalSystem,
                                        // and the updater is launched through
                                        // StartProcessAsCurrentUser. The executable path is
                                        // repeated as the first token of the command line.
                                        ProcessExtensions.StartProcessAsCurrentUser(Path.Combine(fennoLinInstallPath, "FennoLinUpdater.exe"),
                                            Path.Combine(fennoLinInstallPath, "FennoLinUpdater.exe") + " --appuninstalled --uninstsalledapp " + Convert.ToBase64String(param64Bytes));

                                    }



                                }
                                
                                
                                // Removal happens whether the program's files were deleted, shown
                                // in a popup or skipped, so each disappearance is handled at most
                                // once. If the program is reinstalled, the merge step adds it
                                // back.
                                installedApps.Remove(uninstalledApps.FirstOrDefault());
                                
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        ex.Data.Add("Loop", "");

                        CrashReporter.ReportIgnoreSettings(ex);
                    }
                }
            };
            

            worker = new System.Threading.Thread(actionDelegate);
            try
            {
                // If Start throws, the failure is reported and OnStart still returns normally.
                worker.Start();
            }
            catch (Exception ex)
            {
                ex.Data.Add("Service Start", "");
                CrashReporter.ReportIgnoreSettings(ex);
            }
        }

        protected override void OnStop()
        {
            // Abort raises ThreadAbortException inside the worker. The loop's catch reports it,
            // and the runtime re-raises it at the end of the catch, so the thread ends even inside
            // the endless loop.
            worker.Abort();
        }


        /// <summary>
        /// Compares against Process.ProcessName, which has no ".exe" suffix, using case-sensitive
        /// equality, and stops at the first match. If enumeration throws, the result is whatever
        /// was found before the exception, otherwise false.
        /// </summary>
        public bool isProcessActive(string processName)
        {
            bool isActive = false;
            try
            {
                foreach (var runningProcess in Process.GetProcesses())
                {
                    if (runningProcess.ProcessName == processName)
                    {
                        isActive = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return isActive;
        }

        /// <summary>
        /// Checks every user hive under HKEY_USERS. Hives without the key, or with an empty or
        /// non-string value, leave the default of true. Any hive whose value is anything other than
        /// "1" makes the result false. Example: values "1" and "0" in two hives give false.
        /// </summary>
        public bool ShouldShowPopup()
        {
            bool shouldShow = true;
            using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
            foreach (string sid in usersKey.GetSubKeyNames())
            {
                using (RegistryKey FennoLinKey = usersKey.OpenSubKey(sid + @"\Software\FennoLin", false))
                {
                    if (FennoLinKey != null)
                    {
                        string val = FennoLinKey.GetValue("IsUninsatllAppPopupEnabled") as string;
                        if (!string.IsNullOrEmpty(val))
                        {
                            shouldShow = shouldShow && val == "1";
                        }
                    }
                }
            }
            return shouldShow;
        }

        /// <summary>
        /// Returns the path under HKEY_USERS of the logged-in user's FennoLin key, found by matching
        /// Volatile Environment DOMAIN\USERNAME against WMI; otherwise the FennoLin key of the last
        /// hive that has one, or null.
        /// </summary>
        public string GetCurrentLoggedUserFennoLinRegistry()
        {
            // get currently logged user
            string user = GetCurrentlyLoggedUser();
            string fallback=null;
            using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
                foreach (string sid in usersKey.GetSubKeyNames())
                {
                    using (RegistryKey envKey = usersKey.OpenSubKey(sid + @"\Volatile Environment", false))
                    {
                        if (envKey != null)
                        {
                            string userDomain = envKey.GetValue("USERDOMAIN") as string;
                            string userName = envKey.GetValue("USERNAME") as string;
                            // The WMI user name has the form DOMAIN\name, so the hive's two values
                            // are joined with a backslash before the case-sensitive comparison. A
                            // null user never matches, which leaves only the fallback.
                            if (!string.IsNullOrEmpty(userDomain) && !string.IsNullOrEmpty(userName) && userDomain + "\\"+ userName == user)
                            {
                                using (RegistryKey FennoLinKey = usersKey.OpenSubKey(sid + @"\Software\FennoLin", false))
                                {
                                    if (FennoLinKey != null)
                                    {
                                        // Name is the full path, such as
                                        // HKEY_USERS\<sid>\Software\FennoLin. Dropping the
                                        // 11-character "HKEY_USERS\" prefix leaves a path relative
                                        // to the Users hive, which GetFennoLinSetting opens again.
                                        return FennoLinKey.Name.Substring(11, FennoLinKey.Name.Length - 11);
                                    }
                                }
                            }
                        }
                    }
                    // find fallback
                    using (RegistryKey FennoLinKey = usersKey.OpenSubKey(sid + @"\Software\FennoLin", false))
                    {
                        if (FennoLinKey != null)
                        {
                            fallback = FennoLinKey.Name.Substring(11, FennoLinKey.Name.Length - 11);
                        }
                    }
                }


            return fallback;
        }


        /* deals with FennoLin settings */
        public string GetFennoLinSetting(string settingName)
        {
            // The hive is resolved again on every call. The result is null when no hive has the
            // key, when the value is absent, or when it is not a string, since DWORD values fail
            // the as cast.
            string fennoLinSubkey = GetCurrentLoggedUserFennoLinRegistry();
            if (fennoLinSubkey != null)
            {
                using (RegistryKey usersKey = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry64))
                {
                    using (RegistryKey userKey = usersKey.OpenSubKey(fennoLinSubkey, false))
                    {
                        if (userKey != null)
                        {
                            var settingValue = userKey.GetValue(settingName) as string;
                            if (settingValue != null)
                            {
                                return settingValue;
                            }
                        }
                    }
                }
            }
            return null;
        }



        public string GetCurrentlyLoggedUser()
        {
            string loggedUserName = null;
            try
            {
                // Win32_ComputerSystem reports the interactive user as DOMAIN\name. First throws
                // on an empty result, which the catch turns into null, and a null UserName
                // property also casts to null.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT UserName FROM Win32_ComputerSystem"))
                using (ManagementObjectCollection collection = searcher.Get())
                    loggedUserName = (string)collection.Cast<ManagementBaseObject>().First()["UserName"];

            }
            catch (Exception ex)
            {
                return null;
            }

            return loggedUserName;
        }
    }
}
