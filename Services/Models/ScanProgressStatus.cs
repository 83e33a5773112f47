using Services.Utils;

namespace Services.Models
{
    public class ScanProgressStatus
    {
        /// <summary>
        /// Counts what the scan finds.
        /// </summary>
        public UsageStatisticsUtils liveStatistics { get; set; }
    }
}
