namespace Services.Interfaces.HardwareMonitor
{
    public interface IHardwareMonitorService
    {
        /// <summary>
        /// Whether the disk of the drive ("D:") is a solid-state disk; false when it can't tell.
        /// </summary>
        bool IsDriveSSD(string drive);
    }
}
