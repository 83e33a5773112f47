/*
 * Runs the smart-scan service, the rule-based file scanner and the application scanner over a
 * seeded fake home folder. SeedHome lays down 120 small cookie files, a temp file and an
 * application's artwork file. RunScan writes the user settings, starts the service and waits for a
 * new summary line in SmartScanLog.txt, while the updater stub's calls file records how the popup
 * was launched. The scanners find the seeded folders through static paths on GenericFileScanUtils
 * and RecycleBinUtils, which stay set for later facts in the same process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Services.Definitions;
using Services.Infrastructure;
using Services.AppScanner;
using Services.Interfaces.AppScanner;
using Services.Models;
using Services.Rules;
using Services.Settings;
using Services.Utils;
using Xunit;

namespace FennoLin.Tests
{
    public class SmartScanTests
    {
        internal class SmartScan : DranoTo.FennoLinSmartScan
        {
            /// <summary>
            /// OnStart is protected on the service base class, so this subclass exposes it to the
            /// facts.
            /// </summary>
            public void Start() => OnStart(null);
        }

        /// <summary>
        /// The path keeps its backslashes and goes through the service's own CombinePath, so the
        /// seeded cookie folder matches the one the scanner builds from the same string.
        /// </summary>
        private const string CookieFolder = @"AppData\Roaming\Microsoft\Windows\Cookies";

        private static string SeedHome()
        {
            string home = TestEnvironment.NewFolder();
            // 120 files of 10 bytes each give the tracker count of 120; the temp file (30000
            // bytes) and the artwork file (1000 bytes) make up the junk total of 31000.
            for (int i = 0; i < 120; i++)
                TestEnvironment.NewFile(home, Path.Combine(GenericFileScanUtils.CombinePath("", CookieFolder), "cookie" + i + ".txt"), 10);
            TestEnvironment.NewFile(home, Path.Combine("AppData", "Local", "Temp", "setup", "junk.tmp"), 30000);
            TestEnvironment.NewFile(home, Path.Combine("AppData", "Roaming", "vlc", "art", "cover.jpg"), 1000);
            return home;
        }

        /// <summary>
        /// Runs the service's start once more on a fresh user hive and returns the summary lines
        /// logged so far.
        /// </summary>
        private static string[] RunScan(string home, DateTime installDate, string disableScanNotifications, out string calls)
        {
            calls = TestEnvironment.InstallUpdater(installDate);
            using (var settings = TestEnvironment.SeedUser(home))
            {
                // LastSmartScan is reset to "0" on every call, so each run starts from the same
                // stored value; DisableScanNotifications is written only when given, so null
                // leaves it unset for the fresh user.
                settings.SetValue("LastSmartScan", "0");
                settings.SetValue("IsLogReportsEnabled", "1");
                if (disableScanNotifications != null)
                    settings.SetValue("DisableScanNotifications", disableScanNotifications);
            }
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartScanLog.txt");
            // Summary lines from earlier runs are counted first because the log is shared and only
            // grows; the wait ends when a new line appears, and the sleep gives the service one
            // more second before the caller checks the calls file.
            int before = SummaryLines(log).Length;
            new SmartScan().Start();
            Assert.True(TestEnvironment.WaitFor(() => SummaryLines(log).Length > before, TimeSpan.FromSeconds(30)));
            Thread.Sleep(1000);
            // Every summary line is returned, including those from earlier runs, so callers read
            // the newest one with Last().
            return SummaryLines(log);
        }

        private static string[] SummaryLines(string log)
        {
            // A missing log yields no lines; otherwise splitting on both \r and \n handles either
            // line ending, and the Contains filter drops the empty pieces between \r\n.
            if (!File.Exists(log))
                return new string[0];
            // The service's logger may be writing the file: share it rather than fail.
            using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                return reader.ReadToEnd().Split('\r', '\n').Where(l => l.Contains("[SMART SCAN] Results: Junk")).ToArray();
        }

        [Fact]
        public void DailyScanLogsItsSummaryAndOffersThePopupOnlyOnItsDays()
        {
            string home = SeedHome(), calls;
            var summary = RunScan(home, DateTime.Today.AddDays(-1), "0", out calls);
            // 31000 bytes is about 0.00003 GB, which prints as 0.00, while the updater receives
            // the raw byte count and the 120 trackers.
            Assert.EndsWith("Junk (GBs): 0.00, Trackers (count): 120", summary.Last());
            Assert.Equal("--smartscan --smjunk 31000 --smtrackers 120", File.ReadAllText(calls).Trim());

            // An install date of today, or an unset DisableScanNotifications, must each leave the
            // updater uncalled, so no calls file exists afterwards.
            RunScan(home, DateTime.Today, "0", out calls);
            Assert.False(File.Exists(calls));

            RunScan(home, DateTime.Today.AddDays(-1), null, out calls);
            Assert.False(File.Exists(calls));
        }

        [Fact]
        public void FileScanMatchesActiveRulesAndTheBrowsersTurnedOn()
        {
            string home = SeedHome(), recycleBin = TestEnvironment.NewFolder();
            TestEnvironment.NewFile(home, Path.Combine("AppData", "Local", "Temp", "not-a-dump.txt"), 1);
            TestEnvironment.NewFile(home, Path.Combine("AppData", "Local", "CrashDumps", "app.dmp"), 20);
            TestEnvironment.NewFile(home, Path.Combine("AppData", "Local", "CrashDumps", "notes.txt"), 1);
            TestEnvironment.NewFile(home, Path.Combine(GenericFileScanUtils.CombinePath("", @"AppData\Local\Google\Chrome\User Data\Default\Cache"), "data_0"), 500);
            TestEnvironment.NewFile(home, Path.Combine(GenericFileScanUtils.CombinePath("", @"AppData\Local\Google\Chrome\User Data\Default\Network"), "Cookies"), 40);
            TestEnvironment.NewFile(recycleBin, "$R1.doc", 9);
            GenericFileScanUtils.CURRENT_USER = home;
            RecycleBinUtils.CURRENT_USER_RECYCLEBIN_PATH = recycleBin;

            var rules = new RulesEngine();
            rules.Load().Wait();
            // GetActiveFileRules must return only rules whose Active flag is set.
            Assert.DoesNotContain(rules.GetActiveFileRules(), r => !r.Active);
            // One browser has cookies on and known-issue rules off, and the other has the reverse,
            // so neither the seeded cache file nor the second browser's tracking cookies may be
            // reported.
            var settings = new ScannerSettings(new LoggerNLog())
            {
                Chrome = new ChromeScanOptions(includeKnownIssues: false) { IsChromeTrackingCookiesEnabled = true },
                InternetExplorer = new InternetExplorerScanOptions(includeKnownIssues: true) { IsIETrackingCookiesEnabled = false }
            };
            List<FileFix> found;
            using (var scanner = new Services.FileScanner())
                found = scanner.Scan(settings, rules.GetActiveFileRules(), CancellationToken.None).Result;

            var byType = found.ToLookup(f => f.ErrorType);
            // Temporary files must come as two entries counting two files and one; the *.dmp
            // entry's 20 bytes show that app.dmp alone matched, not the 1-byte notes.txt beside
            // it.
            Assert.Equal(new uint[] { 2, 1 }, byType[ErrorTypes.TemporaryFiles].Select(f => f.nFilesNumber).OrderByDescending(n => n));
            Assert.Equal(20ul, byType[ErrorTypes.TemporaryFiles].Single(f => f.FileName == "*.dmp").nFileSize);
            Assert.Equal(40ul, byType[ErrorTypes.ChromeTrackingCookiesFiles].Single().nFileSize);
            Assert.Empty(byType[ErrorTypes.ChromeInternetCacheFiles]);
            Assert.Empty(byType[ErrorTypes.IETrackingCookiesFiles]);
            Assert.Equal(9ul, byType[ErrorTypes.RecycleBinFiles].Single().nFileSize);
            // Four entries in all: two temporary-file entries, one cookie entry and one
            // recycle-bin entry.
            Assert.Equal(4, found.Count);
        }

        [Fact]
        public void AppScanFindsTheJunkOfInstalledApplicationsWhenCompleted()
        {
            GenericFileScanUtils.CURRENT_USER = SeedHome();
            var scanner = new AppScannerService();
            AppScanProgressEventArgs completed = null;
            // The handler overwrites its variable on every event, so after Wait it holds the last
            // event raised, which must be the completion.
            scanner.AppScanProgressUpdated += (s, e) => completed = e;

            var applications = scanner.GetApplicationsToScan();
            scanner.ScanApplications(applications, CancellationToken.None).Wait();

            Assert.Equal("VLC media player", applications.Single().Name);
            Assert.Equal(AppScanProgressEventTpye.ScanCompleted, completed.Type);
            var junk = Assert.IsType<FileFix>(Assert.Single(completed.Errors));
            // 1000 bytes is the size of the seeded artwork file, the only junk found for the one
            // listed application.
            Assert.Equal(1000ul, junk.nFileSize);
        }
    }
}
