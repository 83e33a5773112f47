/*
 * Exercises the desktop view models against real services in a Unix test environment. Registry
 * state is prepared through TestEnvironment, and a fake explorer.exe script on PATH records what
 * the contact screen opens. RecordingServices takes the place of the report sender and alert
 * service so their calls can be counted. Each test waits for background work with WaitFor or a
 * blocking Wait before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Prism.Interactivity.InteractionRequest;
using Services;
using Services.AppScanner;
using Services.AppUpdate;
using Services.Infrastructure;
using Services.Interfaces;
using Services.Rules;
using FennoLin.Interfaces;
using FennoLin.ViewModels;
using FennoLin.ViewModels.AppUpdate;
using Xunit;

namespace FennoLin.Tests
{
    /// <summary>
    /// The desktop app's view models, under Mono where they touch no WPF type.
    /// </summary>
    public class DesktopAppTests
    {
        /// <summary>
        /// Both methods only record a line and complete at once, so a test can check what was sent
        /// or shown without any network or window.
        /// </summary>
        private class RecordingServices : IAdvancedSystemReportService, IInteractionService
        {
            public readonly List<string> Calls = new List<string>();

            public Task SendReportAsync(string name, string email, string description, string reportFilePath, CancellationToken token)
            {
                Calls.Add("send " + name);
                return Task.FromResult(0);
            }

            public Task ShowAlertAsync(string message, string title)
            {
                Calls.Add("alert " + message);
                return Task.FromResult(0);
            }
        }

        private static void Unregistered()
        {
            // Removing the stored activation code makes the view models see an unregistered
            // product. The false argument keeps an already missing value from throwing.
            using (var key = TestEnvironment.Machine.CreateSubKey(@"SOFTWARE\FennoLin"))
                key.DeleteValue("ActivationCode", false);
        }

        [Fact]
        public void ContactScreenOffersTheUpgradeAndOpensSupportPages()
        {
            Unregistered();
            string browserFolder = TestEnvironment.NewFolder(), opened = Path.Combine(browserFolder, "opened.log");
            // The script appends its arguments to opened.log. Putting its folder first on PATH
            // makes it the explorer.exe that gets started.
            File.WriteAllText(Path.Combine(browserFolder, "explorer.exe"), "#!/bin/sh\necho \"$@\" >> " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(browserFolder, "explorer.exe")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", browserFolder + ":" + Environment.GetEnvironmentVariable("PATH"));

            var contact = new ContactViewModel();
            contact.Init();
            Assert.True(TestEnvironment.WaitFor(() => !contact.IsLoading, TimeSpan.FromSeconds(10)));
            Assert.False(contact.IsActivated);
            Assert.Equal("Get Your FennoLin Pro Upgrade Code", contact.ActivationCodeLabel);
            Assert.Equal("Upgrade Now", contact.ActivationCode);

            // The parameter is passed exactly as the view model expects it, and the assertion
            // shows that it selects the additional-computer page.
            contact.FennoLinSupportButtonClick.Execute("additonal");
            Assert.True(TestEnvironment.WaitFor(() => File.Exists(opened), TimeSpan.FromSeconds(10)));
            Assert.Equal("https://fennolin.com/download-fennolin-pro-to-an-additional-computer", File.ReadAllText(opened).Trim());
        }

        [Fact]
        public void SystemReportNeedsEveryFieldAndAnActivatedProduct()
        {
            Unregistered();
            var services = new RecordingServices();
            var report = new SendSystemReportViewModel(services, services, new ReminderService());
            int changes = 0;
            // Four assignments follow (Name, Email and Description twice), so the expected count
            // of 4 means each one raises CanExecuteChanged once.
            report.SendReportCommand.CanExecuteChanged += (s, e) => changes++;
            INotification activationAsked = null;
            report.ShowActivationRequest.Raised += (s, e) => activationAsked = e.Context;

            report.Name = "Ann";
            report.Email = "ann@example.com";
            // A description of only spaces counts as empty, so the command stays disabled.
            report.Description = "   ";
            Assert.False(report.SendReportCommand.CanExecute(null));
            report.Description = "Slow start";
            Assert.True(report.SendReportCommand.CanExecute(null));
            Assert.Equal(4, changes);

            // With every field filled but no activation code, executing asks for activation
            // instead of sending. No send is recorded, and IsBusy is not left set.
            report.SendReportCommand.Execute(null);
            Assert.NotNull(activationAsked);
            Assert.Empty(services.Calls);
            Assert.False(report.IsBusy);
        }

        [Fact]
        public void ScanStepScansThenOpensTheErrorTab()
        {
            // The scan covers the real user's home (Mono reads HOME once): a folder of the test's own
            // under its temporary folder, removed afterwards.
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string folder = Path.Combine(home, "AppData", "Local", "Temp", Guid.NewGuid().ToString("N"));
            // Writes one 64-byte file, so the matching error must report at least 64 bytes.
            TestEnvironment.NewFile(folder, "a.tmp", 64);
            var logger = new LoggerNLog();
            var scanRepair = new ScanRepairViewModel(new RulesEngine(), () => new FileScanner(), new AppScannerService(), logger);
            Assert.False(scanRepair.SelectMainUIErrorTab.CanExecute(null));
            try
            {
                scanRepair.ScanAsync().Wait();
            }
            finally
            {
                // The finally block deletes the folder even when the scan throws, but only after
                // the scan has read it.
                Directory.Delete(folder, true);
            }

            // This ties the scanned home to the profile folder used above.
            Assert.Equal(home, Services.Utils.GenericFileScanUtils.CURRENT_USER);
            Assert.Contains(scanRepair.Errors, e => e.FolderName == Path.GetDirectoryName(folder) && e.nFileSize >= 64);
            Assert.Equal((int)RepairStep.Detect, scanRepair.SelectedTabIndex);
            Assert.True(scanRepair.IsStepsTabEnabled && scanRepair.StartScanningCommand.CanExecute(null));
            Assert.True(scanRepair.SelectMainUIErrorTab.CanExecute(null));
        }

        [Fact]
        public void UpdateScreenChecksTheLocalIniAndSavesItsSettings()
        {
            var services = new RecordingServices();
            var settings = new ApplicationSettings();
            var update = new AppUpdateMainViewModel(new AppUpdateService(), settings, new StatisticsEngine(), new LoggerNLog(), services,
                new ReminderService(), new DatabaseUpdateService(), null, null, null, null, null);

            update.CheckForUpdatesViewModel.CheckForUpdatesCommand.Execute();
            // StateInfo stays null until the first check reports, hence the null-conditional
            // access in the wait.
            Assert.True(TestEnvironment.WaitFor(() => update.CheckForUpdatesViewModel.StateInfo?.State == AppUpdateState.Checked, TimeSpan.FromSeconds(10)));
            Assert.Equal(AppUpdateCheckStatus.NoUpdateAvailable, update.CheckForUpdatesViewModel.StateInfo.Status);

            update.UpdateSettingsViewModel.IsAutoUpdateEnabled = false;
            update.SaveSettingsCommand.Execute(null);
            // Saving stores the switch under HKCU as the string "0" and shows exactly one alert.
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\FennoLin"))
                Assert.Equal("0", key.GetValue("IsAutoUpdateEnabled"));
            Assert.Single(services.Calls, c => c.StartsWith("alert "));
        }
    }
}
