/*
 * Shreds one or more drives on a background task and reports progress through an event. For each
 * drive it either fills the free space with temporary files and shreds them, or shreds every file
 * listed under the drive root; then it reports FinishedStage at 100 percent. StartDriveShredding
 * stores a linked cancellation source and the running task, which CancelDriveShredding uses to
 * cancel the run and let the caller await its end. A cancelled run completes normally instead of
 * faulting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Services.Definitions;
using Services.Interfaces.DriveShredder;
using Services.Utils;

namespace Services.DriveShredder
{
    /// <summary>
    /// Shreds a drive's free space (by filling it with temporary files that are then shredded) or
    /// every file on it.
    /// </summary>
    public class DriveShredderService : IDriveShredderService
    {
        public const string FinishedStage = "Drive shred finished";
        private const int ChunkSize = 1024 * 1024;
        private CancellationTokenSource _cancellation;
        /// <summary>
        /// Starts as a completed task, so CancelDriveShredding can be awaited even before any run
        /// has started.
        /// </summary>
        private Task _running = Task.FromResult(0);

        public event EventHandler<DriveShredderProgressEventArgs> DriveShredderProgressUpdated;

        public Task StartDriveShredding(List<DriveInfo> drives, ShredOperation operation, ShredType shredType, CancellationToken token)
        {
            // Linked to the caller's token, so either that token or CancelDriveShredding stops the
            // run; each start replaces the previous source.
            _cancellation = CancellationTokenSource.CreateLinkedTokenSource(token);
            CancellationToken cancel = _cancellation.Token;
            _running = Task.Run(() =>
            {
                try
                {
                    for (int i = 0; i < drives.Count; i++)
                    {
                        // CurrentDrive counts from 1; the second of three drives reports 2 of 3.
                        var progress = new DriveShredderProgressEventArgs { CurrentDrive = i + 1, TotalDrives = drives.Count, DriveName = PCUtils.GetDriveDisplayName(drives[i]) };
                        if (operation == ShredOperation.ShredFreeSpace)
                            ShredFreeSpace(drives[i], shredType, progress, cancel);
                        else
                            ShredFiles(GenericFileScanUtils.FilesOf(drives[i].RootDirectory.FullName, "*", true).Select(f => f.FullName).ToList(), "Shredding files", shredType, progress, cancel);
                        // A fresh stopwatch here makes the ETA of the finished report about zero.
                        Report(progress, FinishedStage, 100, progress.DriveName, Stopwatch.StartNew());
                    }
                }
                catch (OperationCanceledException)
                {
                }
            });
            return _running;
        }

        public Task CancelDriveShredding()
        {
            _cancellation?.Cancel();
            return _running;
        }

        private void ShredFreeSpace(DriveInfo drive, ShredType shredType, DriveShredderProgressEventArgs progress, CancellationToken cancel)
        {
            // A new folder at the drive root named with a 32-digit hexadecimal GUID, so it cannot
            // clash with an existing folder.
            string folder = Path.Combine(drive.RootDirectory.FullName, "FennoLinShred." + Guid.NewGuid().ToString("N"));
            var files = new List<string>();
            try
            {
                Directory.CreateDirectory(folder);
                var watch = Stopwatch.StartNew();
                // free is captured once and kept at least 1, so the percentage below never divides
                // by zero on a full drive.
                long free = Math.Max(1, drive.AvailableFreeSpace), written = 0;
                var chunk = new byte[ChunkSize];
                bool full = false;
                while (!full)
                {
                    string file = Path.Combine(folder, files.Count.ToString("D6"));
                    // Added before the file is created, so the finally block can remove it even if
                    // writing fails part way.
                    files.Add(file);
                    try
                    {
                        using (var stream = new FileStream(file, FileMode.CreateNew, FileAccess.Write))
                        {
                            // At most 64 chunks per file, so each file holds up to 64 MiB before
                            // the next one starts.
                            for (int n = 0; n < 64 && !full; n++)
                            {
                                cancel.ThrowIfCancellationRequested();
                                // The last write shrinks to the space left: with 300 KiB free it
                                // writes 307200 bytes, and the next reading of 0 sets full.
                                int size = (int)Math.Min(chunk.Length, drive.AvailableFreeSpace);
                                full = size <= 0;
                                if (full) break;
                                stream.Write(chunk, 0, size);
                                // Flushing through to the disk keeps the next AvailableFreeSpace
                                // reading in step with what has been written.
                                stream.Flush(true);
                                written += size;
                                // Example: 2.5 GiB written of 10 GiB free at the start reports 25
                                // percent.
                                Report(progress, "Filling free space", 100.0 * written / free, file, watch);
                            }
                        }
                    }
                    catch (IOException)
                    {
                        // A failure to create or write a file, such as a full disk, ends filling
                        // and moves on to shredding.
                        full = true;
                    }
                }
                ShredFiles(files.Where(File.Exists).ToList(), "Overwriting free space", shredType, progress, cancel);
            }
            finally
            {
                // Deletes whatever is left, such as files not yet shredded when a cancel arrived,
                // then the folder itself.
                foreach (string file in files.Where(File.Exists))
                    File.Delete(file);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        private void ShredFiles(List<string> files, string stage, ShredType shredType, DriveShredderProgressEventArgs progress, CancellationToken cancel)
        {
            var watch = Stopwatch.StartNew();
            for (int i = 0; i < files.Count; i++)
            {
                cancel.ThrowIfCancellationRequested();
                try
                {
                    // A file that raises an IO or access error is skipped without stopping the
                    // run, and its progress is still reported.
                    FileErrorRepairUtils.ShredFile(files[i], shredType);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                }
                // Example: after the third of four files this reports 75 percent; an empty list
                // reports nothing.
                Report(progress, stage, 100.0 * (i + 1) / files.Count, files[i], watch);
            }
        }

        private void Report(DriveShredderProgressEventArgs drive, string stage, double percent, string fileNameOrMessage, Stopwatch watch)
        {
            // Each event gets a new argument object, so handlers never see one instance change.
            // The ETA is elapsed × (100 − percent) / percent: 20000 ms at 25 percent gives 60000
            // ms, and at 0 percent it is −1.
            DriveShredderProgressUpdated?.Invoke(this, new DriveShredderProgressEventArgs
            {
                CurrentDrive = drive.CurrentDrive,
                TotalDrives = drive.TotalDrives,
                DriveName = drive.DriveName,
                Stage = stage,
                StageProgress = Math.Min(100, percent),
                FileNameOrMessage = fileNameOrMessage,
                EtaMS = percent > 0 ? (long)(watch.ElapsedMilliseconds * (100 - Math.Min(100, percent)) / percent) : -1
            });
        }
    }
}
