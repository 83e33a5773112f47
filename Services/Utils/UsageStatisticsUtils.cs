using Services.Interfaces;

namespace Services.Utils
{
    /// <summary>
    /// Logs the files that each step of a scan or repair counted.
    /// </summary>
    public class UsageStatisticsUtils
    {
        private readonly ILog _logger;

        public UsageStatisticsUtils(ILog logger)
        {
            _logger = logger;
        }

        public void Record(string what, long files, ulong bytes)
        {
            _logger.Info(string.Format("[STATISTICS] {0}: {1} files, {2} bytes", what, files, bytes));
        }
    }
}
