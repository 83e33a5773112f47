using Services.Interfaces;

namespace Services.Utils
{
    /// <summary>
    /// Keeps the running totals of files scanned or repaired and logs each step.
    /// </summary>
    public class UsageStatisticsUtils
    {
        private readonly ILog _logger;

        public UsageStatisticsUtils(ILog logger)
        {
            _logger = logger;
        }

        public long Files { get; private set; }

        public ulong Bytes { get; private set; }

        public void Record(string what, long files, ulong bytes)
        {
            lock (this)
            {
                Files += files;
                Bytes += bytes;
            }
            _logger.Info(string.Format("[STATISTICS] {0}: {1} files, {2} bytes", what, files, bytes));
        }
    }
}
