/*
 * Exercises the drive shredder, the update check, a hardware probe and the report upload against
 * real resources: a tmpfs mount, the registry key TestEnvironment.Machine, a loopback port and a
 * Python receiver script. Both shredder facts go through ShredSmallDrive. It mounts, runs, cancels
 * and unmounts in a fixed order, then returns the progress events and the surviving file names for
 * the facts to assert on. The report fact first shows that a send fails when nothing is listening.
 * It then starts a receiver on the same port and checks what was stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Services;
using Services.AppUpdate;
using Services.Definitions;
using Services.DriveShredder;
using Services.Interfaces.DriveShredder;
using Xunit;

namespace FennoLin.Tests
{
    public class DesktopServicesTests
    {
        /// <summary>
        /// Shreds the free space of a 4 MB tmpfs mounted for the test, holding one file to keep.
        /// </summary>
        private static List<DriveShredderProgressEventArgs> ShredSmallDrive(ShredType shredType, Func<DriveShredderProgressEventArgs, bool> cancelWhen, out string[] left)
        {
            // A fresh folder is the mount point on every call, so each fact gets its own empty 4
            // MB tmpfs with nothing left from an earlier run.
            string mount = TestEnvironment.NewFolder();
            Process.Start("mount", "-t tmpfs -o size=4m tmpfs " + mount).WaitForExit();
            try
            {
                File.WriteAllText(Path.Combine(mount, "keep.txt"), "kept");
                var service = new DriveShredderService();
                var events = new List<DriveShredderProgressEventArgs>();
                // The token source is cancelled only from inside the progress handler, so
                // cancellation lands at the first event the predicate accepts, and every event
                // before and after it is still recorded.
                var cts = new CancellationTokenSource();
                service.DriveShredderProgressUpdated += (s, e) =>
                {
                    events.Add(e);
                    if (cancelWhen(e)) cts.Cancel();
                };
                // Mono's DriveInfo lists only "/" here, so the tmpfs gets one through Mono's own constructor.
                var drive = (DriveInfo)typeof(DriveInfo).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null,
                    new[] { typeof(string), typeof(string) }, null).Invoke(new object[] { mount, "tmpfs" });
                Assert.Equal(mount, drive.RootDirectory.FullName);
                // The upper bound is the mount size, 4 * 1024 * 1024 = 4194304 bytes; the lower
                // bound of 1 shows keep.txt has not used the drive up before shredding starts.
                Assert.InRange(drive.AvailableFreeSpace, 1, 4 * 1024 * 1024);
                Task run = service.StartDriveShredding(new List<DriveInfo> { drive }, ShredOperation.ShredFreeSpace, shredType, cts.Token);
                // The shred task must end within 60 s whether or not it was cancelled;
                // CancelDriveShredding is then called after the run is over, and its task must
                // also complete within 10 s.
                Assert.True(run.Wait(TimeSpan.FromSeconds(60)));
                Assert.True(service.CancelDriveShredding().Wait(TimeSpan.FromSeconds(10)));
                // Only bare names are kept, so the facts can compare with "keep.txt" without the
                // mount prefix; any fill file left behind would show up in this list.
                left = Directory.GetFileSystemEntries(mount).Select(Path.GetFileName).ToArray();
                return events;
            }
            finally
            {
                // Unmounting in finally also runs when an assertion above throws, so a failed fact
                // does not leave the tmpfs mounted over its folder.
                Process.Start("umount", mount).WaitForExit();
            }
        }

        [Fact]
        public void FreeSpaceShredFillsTheDriveThenFinishesWithoutTemporaryFiles()
        {
            string[] left;
            // The predicate is always false, so the shred is never cancelled and runs every stage
            // to the end.
            var events = ShredSmallDrive(ShredType.RandomPass, e => false, out left);

            Assert.Equal(new[] { "keep.txt" }, left);
            // A precision of 0 rounds both values to whole numbers, so a fill stage that peaks at
            // 99.6 still counts as reaching 100.
            Assert.Equal(100, events.Where(e => e.Stage == "Filling free space").Max(e => e.StageProgress), 0);
            Assert.Contains(events, e => e.Stage == "Overwriting free space" && e.StageProgress == 100);
            // The finished event must be the last one raised, and every event, this one included,
            // must name the same single drive.
            var finished = events.Last();
            Assert.Equal(DriveShredderService.FinishedStage, finished.Stage);
            Assert.Equal(1, finished.TotalDrives);
            Assert.All(events, e => Assert.Equal(finished.DriveName, e.DriveName));
        }

        [Fact]
        public void CancelledShredStopsBeforeFinishingAndRemovesItsFiles()
        {
            string[] left;
            // The NSA shred is cancelled at the first event above 50 percent, for example one
            // reporting 51; its temporary files must be gone afterwards and no finished stage may
            // be reported.
            var events = ShredSmallDrive(ShredType.NSA, e => e.StageProgress > 50, out left);

            Assert.Equal(new[] { "keep.txt" }, left);
            Assert.DoesNotContain(events, e => e.Stage == DriveShredderService.FinishedStage);
        }

        [Fact]
        public void UpdateIsAvailableOnlyWhenTheLocalIniNamesANewerVersion()
        {
            var service = new AppUpdateService();
            // The same check must report an update when passed 0.9 and no update when passed
            // 1.0.0.0.
            Assert.Equal(AppUpdateCheckStatus.UpdateAvailable, service.CheckForUpdatesAsync(new Version(0, 9)).Result);
            Assert.Equal(AppUpdateCheckStatus.NoUpdateAvailable, service.CheckForUpdatesAsync(new Version(1, 0, 0, 0)).Result);
            // The hardware probe must answer false for the drive name "C:".
            Assert.False(new HardwareMonitorService().IsDriveSSD("C:"));
        }

        [Fact]
        public void SystemReportReachesTheSupportServerOrThrows()
        {
            // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so
            // that the first send finds nothing listening there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The report file sits in the parent of the received folder, so that folder holds only
            // what the receiver writes, and Single below sees exactly one stored report.
            string received = TestEnvironment.NewFolder(), reportFile = Path.Combine(received, "..", Guid.NewGuid() + ".txt");
            File.WriteAllText(reportFile, "CPU: 4 cores");
            using (var key = TestEnvironment.Machine.CreateSubKey(@"SOFTWARE\FennoLin"))
                key.SetValue("SupportServerUrl", "http://127.0.0.1:" + port + "/report");
            var service = new AdvancedSystemReportService();

            // Wait wraps the failure in an AggregateException, which ThrowsAny accepts because it
            // matches any exception type.
            Assert.ThrowsAny<Exception>(() => service.SendReportAsync("Ann", "ann@example.com", "Slow", reportFile, CancellationToken.None).Wait());

            var server = Process.Start("python3", Path.Combine(TestEnvironment.RepositoryRoot, "stubs", "ReportServer", "receiver.py") + " " + port + " " + received);
            try
            {
                // Connecting in a loop until it succeeds waits for the receiver script to start
                // listening; without this the send could race the server start and fail.
                Assert.True(TestEnvironment.WaitFor(() =>
                {
                    try { new TcpClient("127.0.0.1", port).Close(); return true; } catch (SocketException) { return false; }
                }, TimeSpan.FromSeconds(10)));
                // This subject differs from the failed attempt's "Slow", so finding "Slow start"
                // in the stored report shows the report came from this second send.
                service.SendReportAsync("Ann", "ann@example.com", "Slow start", reportFile, CancellationToken.None).Wait();
                string report = File.ReadAllText(Directory.GetFiles(received).Single());
                Assert.Contains("ann@example.com", report);
                Assert.Contains("Slow start", report);
                Assert.Contains("CPU: 4 cores", report);
            }
            finally
            {
                // Kill runs in finally so the receiver never outlives the fact, even when an
                // assertion fails.
                server.Kill();
            }
        }
    }
}
