/*
 * Decides whether the disk behind a drive letter is solid state by querying the Windows Storage
 * WMI namespace. The partition with that letter gives a disk number. The physical disk whose
 * DeviceId matches that number gives a MediaType, and only a value equal to SolidStateMediaType
 * counts. Any failing query, missing partition or missing disk gives false.
 */
using System;
using System.Linq;
using System.Management;
using Services.Interfaces.HardwareMonitor;

namespace Services
{
    /// <summary>
    /// Reads the disks from WMI's storage classes.
    /// </summary>
    public class HardwareMonitorService : IHardwareMonitorService
    {
        private const ushort SolidStateMediaType = 4;

        public bool IsDriveSSD(string drive)
        {
            try
            {
                var scope = new ManagementScope(@"\\.\root\Microsoft\Windows\Storage");
                // Only the first character is read, so "c", "C:" and "C:\" all select drive C. An
                // empty string throws, and the catch turns that into false.
                char letter = char.ToUpperInvariant(drive[0]);
                var partition = Instances(scope, "MSFT_Partition").FirstOrDefault(p => Convert.ToChar(p["DriveLetter"]) == letter);
                if (partition == null)
                    return false;
                var disk = Instances(scope, "MSFT_PhysicalDisk").FirstOrDefault(d => Convert.ToString(d["DeviceId"]) == Convert.ToString(partition["DiskNumber"]));
                return disk != null && Convert.ToUInt16(disk["MediaType"]) == SolidStateMediaType;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static ManagementBaseObject[] Instances(ManagementScope scope, string className)
        {
            using (var managementClass = new ManagementClass(scope, new ManagementPath(className), null))
                return managementClass.GetInstances().Cast<ManagementBaseObject>().ToArray();
        }
    }
}
