/*
 * Holds the per-area scan choices: one class for registry errors and one per browser, each built
 * from a single includeKnownIssues flag. Each browser class copies that flag into both of its
 * switches, which callers can then change one by one. RegistryScanSections only keeps the flag.
 */
namespace Services.Settings
{
    /// <summary>
    /// What a scan of one area covers: every known issue when includeKnownIssues, else only the
    /// flags set afterwards.
    /// </summary>
    public class RegistryScanSections
    {
        public RegistryScanSections(bool includeKnownIssues)
        {
            IncludeKnownIssues = includeKnownIssues;
        }

        /// <summary>
        /// This has no setter, so changing it needs a new instance.
        /// </summary>
        public bool IncludeKnownIssues { get; }
    }

    public class ChromeScanOptions
    {
        public ChromeScanOptions(bool includeKnownIssues)
        {
            // The chained assignment starts both switches at the same value. For example, new
            // ChromeScanOptions(false) starts with cache and cookies both off.
            IsChromeInternetCacheEnabled = IsChromeTrackingCookiesEnabled = includeKnownIssues;
        }

        public bool IsChromeInternetCacheEnabled { get; set; }
        public bool IsChromeTrackingCookiesEnabled { get; set; }
    }

    public class EdgeScanOptions
    {
        public EdgeScanOptions(bool includeKnownIssues)
        {
            IsEdgeInternetCacheEnabled = IsEdgeTrackingCookiesEnabled = includeKnownIssues;
        }

        public bool IsEdgeInternetCacheEnabled { get; set; }
        public bool IsEdgeTrackingCookiesEnabled { get; set; }
    }

    public class FirefoxScanOptions
    {
        public FirefoxScanOptions(bool includeKnownIssues)
        {
            IsFirefoxInternetCacheEnabled = IsFirefoxTrackingCookiesEnabled = includeKnownIssues;
        }

        public bool IsFirefoxInternetCacheEnabled { get; set; }
        public bool IsFirefoxTrackingCookiesEnabled { get; set; }
    }

    public class InternetExplorerScanOptions
    {
        public InternetExplorerScanOptions(bool includeKnownIssues)
        {
            // Internet Explorer's first switch covers temporary files rather than an internet
            // cache, but it is set the same way as in the other browser classes.
            IsIETemporaryFilesEnabled = IsIETrackingCookiesEnabled = includeKnownIssues;
        }

        public bool IsIETemporaryFilesEnabled { get; set; }
        public bool IsIETrackingCookiesEnabled { get; set; }
    }

    public class OperaScanOptions
    {
        public OperaScanOptions(bool includeKnownIssues)
        {
            IsOperaInternetCacheEnabled = IsOperaTrackingCookiesEnabled = includeKnownIssues;
        }

        public bool IsOperaInternetCacheEnabled { get; set; }
        public bool IsOperaTrackingCookiesEnabled { get; set; }
    }
}
