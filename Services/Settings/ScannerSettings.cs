/*
 * Bundles a logger, fixed at construction, with settable options for each scan area and a progress
 * status. The area options stay null until a caller assigns them.
 */
using Services.Interfaces;
using Services.Models;

namespace Services.Settings
{
    /// <summary>
    /// What one scan covers, and where it logs and counts.
    /// </summary>
    public class ScannerSettings
    {
        public ScannerSettings(ILog logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// This is the only member the constructor sets, and it is not checked for null.
        /// </summary>
        public ILog Logger { get; }

        public RegistryScanSections RegistryErrors { get; set; }

        public ChromeScanOptions Chrome { get; set; }

        public EdgeScanOptions Edge { get; set; }

        public FirefoxScanOptions Firefox { get; set; }

        public InternetExplorerScanOptions InternetExplorer { get; set; }

        public OperaScanOptions Opera { get; set; }

        public ScanProgressStatus progressStatus { get; set; }
    }
}
