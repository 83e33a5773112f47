namespace Services.Definitions
{
    /// <summary>
    /// What a found error is; the smart scan's summary counts the tracking-cookie types as trackers
    /// and the others as junk.
    /// </summary>
    public enum ErrorTypes
    {
        ApplicationFiles,
        TemporaryFiles,
        RecycleBinFiles,
        ChromeInternetCacheFiles,
        ChromeTrackingCookiesFiles,
        EdgeInternetCacheFiles,
        EdgeTrackingCookiesFiles,
        FirefoxInternetCacheFiles,
        FirefoxTrackingCookiesfiles,
        IETemporaryFiles,
        IETrackingCookiesFiles,
        OperaInternetCacheFiles,
        OperaTrackingCookiesFiles,
        TrackingCookies_CookieCleaner,
        TrackingCookies_Eraser,
        TrackingCookies_Shredder
    }
}
