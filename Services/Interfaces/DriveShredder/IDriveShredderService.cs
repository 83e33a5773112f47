using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Services.Definitions;

namespace Services.Interfaces.DriveShredder
{
    public class DriveShredderProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 1-based number of the drive being shredded.
        /// </summary>
        public int CurrentDrive { get; set; }

        public int TotalDrives { get; set; }

        /// <summary>
        /// Percent done of the current stage.
        /// </summary>
        public double StageProgress { get; set; }

        public string Stage { get; set; }

        public string FileNameOrMessage { get; set; }

        public string DriveName { get; set; }

        /// <summary>
        /// Milliseconds left in the stage; -1 when unknown.
        /// </summary>
        public long EtaMS { get; set; }
    }

    public interface IDriveShredderService
    {
        event EventHandler<DriveShredderProgressEventArgs> DriveShredderProgressUpdated;

        /// <summary>
        /// Shreds the drives in turn; a cancelled run returns once it has cleaned up.
        /// </summary>
        Task StartDriveShredding(List<DriveInfo> drives, ShredOperation operation, ShredType shredType, CancellationToken token);

        /// <summary>
        /// Stops the running shred and returns when it has stopped.
        /// </summary>
        Task CancelDriveShredding();
    }
}
