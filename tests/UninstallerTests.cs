/*
 * Tests the uninstall monitor and UninstallerService against application entries seeded in the
 * Uninstall keys under TestEnvironment.Machine. The monitor fact starts the service, removes an
 * entry and reads the updater stub's calls file, whose third argument is Base64 JSON describing
 * the removed program and its leftover folders. It then turns the popup off, removes a second
 * entry and checks that no further call follows. The other facts list programs from both the
 * native and WOW6432Node keys, scan one program's leftovers, and check that deletion overwrites
 * file contents before removing files and folders.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Services.Definitions;
using Services.Model.Uninstaller;
using Services.Models;
using Services.Uninstaller;
using Services.Utils;
using Xunit;

namespace FennoLin.Tests
{
    public class UninstallerTests
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        internal class Uninstaller : SydeFen.FennoLinUninstaller
        {
            /// <summary>
            /// OnStart and OnStop are protected on the base class. Field reads that base class's
            /// private instance fields by name, so if installedApps or worker were renamed,
            /// GetField would return null and the read would throw.
            /// </summary>
            public void Start() => OnStart(null);

            public new void Stop() => OnStop();

            public T Field<T>(string name) => (T)typeof(SydeFen.FennoLinUninstaller).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        private static string SeedApp(string keyPath, string name, string version, string publisher, string location)
        {
            using (var key = TestEnvironment.Machine.CreateSubKey(keyPath))
            {
                key.SetValue("DisplayName", name);
                key.SetValue("DisplayVersion", version);
                key.SetValue("Publisher", publisher);
                key.SetValue("InstallLocation", location ?? "");
                // EstimatedSize is stored as a DWord of 3, and the popup must report it as 3 *
                // 1024 = 3072.
                key.SetValue("EstimatedSize", 3, Microsoft.Win32.RegistryValueKind.DWord);
            }
            return keyPath;
        }

        private static void ClearApps()
        {
            // Passing false lets the cleanup run on a fresh registry where neither key exists;
            // both trees are cleared because the listing reads both.
            TestEnvironment.Machine.DeleteSubKeyTree(UninstallKey, false);
            TestEnvironment.Machine.DeleteSubKeyTree(@"SOFTWARE\WOW6432Node", false);
        }

        [Fact]
        public void RemovedProgramStartsTheUpdaterWithItsLeftoversUnlessThePopupIsOff()
        {
            ClearApps();
            string alphaFolder = TestEnvironment.NewFolder(), betaFolder = TestEnvironment.NewFolder();
            TestEnvironment.NewFile(alphaFolder, "alpha.exe", 100);
            TestEnvironment.NewFile(alphaFolder, Path.Combine("data", "alpha.dat"), 50);
            TestEnvironment.NewFile(betaFolder, "beta.exe", 10);
            string alpha = SeedApp(UninstallKey + @"\Alpha", "Alpha Tool", "1.2", "Alphasoft", alphaFolder);
            string beta = SeedApp(UninstallKey + @"\Beta", "Beta Edit", "4.0", "Betasoft", betaFolder);
            string calls = TestEnvironment.InstallUpdater(DateTime.Today);
            using (var settings = TestEnvironment.SeedUser(TestEnvironment.NewFolder()))
            {
                // Both settings are written before the service starts, so the first removal is
                // handled with the popup on.
                settings.SetValue("IsUninsatllAppPopupEnabled", "1");
                settings.SetValue("MonitoringAction", "0");
            }

            var service = new Uninstaller();
            service.Start();
            // Removing the entry's key after Start is what the monitor must notice as an
            // uninstall.
            TestEnvironment.Machine.DeleteSubKeyTree(alpha);

            Assert.True(TestEnvironment.WaitFor(() => File.Exists(calls) && File.ReadAllText(calls).Length > 0, TimeSpan.FromSeconds(30)));
            // Single requires exactly one updater call; splitting on spaces is enough because
            // Base64 never contains a space.
            string[] arguments = File.ReadAllLines(calls).Single().Split(' ');
            Assert.Equal(new[] { "--appuninstalled", "--uninstsalledapp" }, arguments.Take(2));
            var popup = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(arguments[2])));
            Assert.Equal("Alpha Tool", (string)popup["name"]);
            Assert.Equal("1.2", (string)popup["version"]);
            // The leftovers are the one install folder: 2 files, 100 + 50 = 150 bytes, counting
            // the data subfolder.
            Assert.Equal(3 * 1024, (long)popup["size"]);
            var item = popup["items"].Single();
            Assert.Equal(alphaFolder, (string)item["FolderName"]);
            Assert.Equal(2, (int)item["FileCount"]);
            Assert.Equal(150, (long)item["TotalSize"]);

            // The popup is turned off through the user's own key under Registry.Users while the
            // service is running.
            using (var settings = Microsoft.Win32.Registry.Users.CreateSubKey(TestEnvironment.UserSid + @"\Software\FennoLin"))
                settings.SetValue("IsUninsatllAppPopupEnabled", "0");
            TestEnvironment.Machine.DeleteSubKeyTree(beta);
            // Waiting until Beta Edit leaves the service's list shows the removal was processed,
            // so the single line that follows proves no second call was made.
            Assert.True(TestEnvironment.WaitFor(() => service.Field<List<InstalledAppModel>>("installedApps").All(a => a.Name != "Beta Edit"), TimeSpan.FromSeconds(30)));
            Assert.Single(File.ReadAllLines(calls));

            service.Stop();
            // Stop must let the worker thread end within 5 s.
            Assert.True(TestEnvironment.WaitFor(() => !service.Field<Thread>("worker").IsAlive, TimeSpan.FromSeconds(5)));
        }

        [Fact]
        public void InstalledProgramsAreTheNamedEntriesOfBothUninstallKeys()
        {
            ClearApps();
            SeedApp(UninstallKey + @"\Alpha", "Alpha Tool", "1.2", "Alphasoft", null);
            SeedApp(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Gamma", "Gamma 32", "2.0", "Gammasoft", null);
            // This entry has a version but no DisplayName, so it must not be listed.
            TestEnvironment.Machine.CreateSubKey(UninstallKey + @"\KB123456").SetValue("DisplayVersion", "1");

            var service = new UninstallerService();
            List<InstalledAppModel> first = service.GetInstalledApps(), second = service.GetInstalledApps();

            Assert.Equal(new[] { "Alpha Tool", "Gamma 32" }, first.Select(a => a.Name).OrderBy(n => n));
            // A second call must return models equal to the first; equality depends on more than
            // RegistryKey, since a copy with the same key but another name differs.
            Assert.All(second, app => Assert.Contains(app, first));
            Assert.NotEqual(first[0], first[1]);
            var renamed = first.Single(a => a.Name == "Alpha Tool");
            Assert.NotEqual(renamed, new InstalledAppModel { RegistryKey = renamed.RegistryKey, Name = "Alpha Tool 2" });
        }

        [Fact]
        public void LeftoversAreTheProgramsFoldersThatStillHoldFiles()
        {
            string appData = TestEnvironment.NewFolder(), install = TestEnvironment.NewFolder();
            // XDG_CONFIG_HOME points the user's configuration folder at a fresh directory, where
            // the program's folders are seeded by publisher and name.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            TestEnvironment.NewFile(appData, Path.Combine("Deltasoft", "Delta", "settings.ini"), 7);
            Directory.CreateDirectory(Path.Combine(appData, "Delta"));
            TestEnvironment.NewFile(appData, Path.Combine("Deltasoft", "Other", "keep.ini"), 5);

            var app = new InstalledAppModel { Name = "Delta", Publisher = "Deltasoft", InstallLocation = install };
            // Only the publisher\name folder is expected; the empty top-level Delta folder, the
            // empty install folder and the sibling Other folder must not be reported.
            var leftovers = new UninstallerService().ScanUninstalledApp(app);

            var leftover = Assert.Single(leftovers);
            Assert.Equal(Path.Combine(appData, "Deltasoft", "Delta"), leftover.FolderName);
            Assert.Equal(ErrorTypes.ApplicationFiles, leftover.ErrorType);
            Assert.Equal(1u, leftover.nFilesNumber);
            // One file of 7 bytes is the seeded settings.ini.
            Assert.Equal(7ul, leftover.nFileSize);
        }

        [Theory]
        [InlineData(ShredType.NoPass)]
        [InlineData(ShredType.RandomPass)]
        [InlineData(ShredType.NSA)]
        public void DeletionOverwritesEveryFileBeforeRemovingItAndItsFolders(ShredType shredType)
        {
            string folder = TestEnvironment.NewFolder(), witnesses = TestEnvironment.NewFolder();
            // Every byte is between 1 and 7 (i % 7 + 1) and never 0, so overwriting with zeros or
            // any other pattern changes almost every position.
            var original = Enumerable.Range(0, 70000).Select(i => (byte)(i % 7 + 1)).ToArray();
            var files = new[] { "a.bin", Path.Combine("sub", "b.bin") }.Select(f => TestEnvironment.NewFile(folder, f, 0)).ToList();
            // Each file gets a hard link in a separate folder; the link keeps the same data alive
            // after the file is deleted, revealing what was written over it in place.
            var links = files.Select((f, i) =>
            {
                File.WriteAllBytes(f, original);
                string link = Path.Combine(witnesses, i.ToString());
                Process.Start("ln", f + " " + link).WaitForExit();
                return link;
            }).ToList();

            // FileName "*" with IncludeSubFolders covers both files, including the one under sub.
            new FileErrorRepairUtils(new Services.Infrastructure.LoggerNLog(), null).genericDeleteFile(
                new FileErrorItem { FolderName = folder, FileName = "*", IncludeSubFolders = true }, false, shredType);

            Assert.False(Directory.Exists(folder));
            foreach (string link in links)
            {
                byte[] left = File.ReadAllBytes(link);
                Assert.Equal(original.Length, left.Length);
                // For every shred type, NoPass included, the length must stay the same and more
                // than 90 percent of the bytes must differ, that is over 63000 of 70000.
                Assert.True(left.Zip(original, (a, b) => a != b).Count(d => d) > original.Length * 0.9);
            }
        }
    }
}
