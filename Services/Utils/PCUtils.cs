using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Services.Models;

namespace Services.Utils
{
    public static class PCUtils
    {
        /// <summary>
        /// The fixed drives that are ready.
        /// </summary>
        public static List<DriveModel> GetDrivesForShredding()
        {
            return DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).Select(d => new DriveModel
            {
                Drive = d.Name.TrimEnd('\\', ':'),
                Paths = new List<string> { d.RootDirectory.FullName },
                DriveInfo = d,
                DisplayName = GetDriveDisplayName(d)
            }).ToList();
        }

        /// <summary>
        /// The volume label (or "Local Disk") with the drive's name, e.g. "Data (D:)".
        /// </summary>
        public static string GetDriveDisplayName(DriveInfo drive)
        {
            string label;
            try
            {
                label = drive.VolumeLabel;
            }
            catch (Exception)
            {
                label = null;
            }
            return string.Format("{0} ({1})", string.IsNullOrEmpty(label) ? "Local Disk" : label, drive.Name.TrimEnd('\\'));
        }
    }
}
