/*
 * Scans for removable files on a worker thread from three sources. These are each file rule
 * (rooted at the user folder or the system drive), the recycle bin path, and the browser cache and
 * cookie folders the settings enable. Null results from ScanFolder are dropped at the end, and
 * each remaining finding is recorded in the live statistics when they exist.
 * GenericFileScanUtils.CURRENT_USER and RecycleBinUtils.CURRENT_USER_RECYCLEBIN_PATH are read
 * here, so both must be set before Scan is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Services.Definitions;
using Services.Interfaces;
using Services.Models;
using Services.Rules;
using Services.Settings;
using Services.Utils;

namespace Services
{
    /// <summary>
    /// Scans the file system of the user in GenericFileScanUtils.CURRENT_USER.
    /// </summary>
    public class FileScanner : IFileScanner
    {
        public Task<List<FileFix>> Scan(ScannerSettings settings, List<FileRule> rules, CancellationToken token)
        {
            return Task.Run(() =>
            {
                // Read once at the start, so every rule in this scan uses the same roots.
                string user = GenericFileScanUtils.CURRENT_USER;
                string systemDrive = GenericFileScanUtils.SystemDrive;
                var found = new List<FileFix>();
                foreach (FileRule rule in rules)
                {
                    token.ThrowIfCancellationRequested();
                    string root = rule.IsUserFolder ? user : systemDrive;
                    // A rule whose root is empty is skipped.
                    if (!string.IsNullOrEmpty(root))
                        found.Add(GenericFileScanUtils.ScanFolder(GenericFileScanUtils.CombinePath(root, rule.Folder), rule.FilePattern,
                            rule.IncludeSubFolders, rule.ErrorType, rule.Description));
                }

                // Always scanned, whatever the settings.
                found.Add(GenericFileScanUtils.ScanFolder(RecycleBinUtils.CURRENT_USER_RECYCLEBIN_PATH, "*", true,
                    ErrorTypes.RecycleBinFiles, "Recycle bin"));

                // Browser folders are relative to the user folder, so they are all skipped when
                // there is none.
                if (!string.IsNullOrEmpty(user))
                {
                    foreach (var browser in BrowserLocations(settings).Where(b => b.Item1))
                    {
                        token.ThrowIfCancellationRequested();
                        found.Add(GenericFileScanUtils.ScanFolder(GenericFileScanUtils.CombinePath(user, browser.Item3), browser.Item4,
                            true, browser.Item2, browser.Item5));
                    }
                }

                // Null results are removed before recording, so Record never sees them.
                found.RemoveAll(f => f == null);
                foreach (FileFix fix in found)
                    settings.progressStatus?.liveStatistics?.Record("Found " + fix.ErrDescription, fix.nFilesNumber, fix.nFileSize);
                return found;
            }, token);
        }

        /// <summary>
        /// Each browser's cache and cookie files under the user's folder, and whether the settings
        /// scan them.
        /// </summary>
        private static IEnumerable<Tuple<bool, ErrorTypes, string, string, string>> BrowserLocations(ScannerSettings s)
        {
            // Tuple fields: Item1 enabled, Item2 error type, Item3 folder under the user's
            // profile, Item4 file pattern, Item5 description.
            const string chrome = @"AppData\Local\Google\Chrome\User Data\Default", edge = @"AppData\Local\Microsoft\Edge\User Data\Default";
            // Comparing with true makes a missing option set count as disabled.
            yield return Tuple.Create(s.Chrome?.IsChromeInternetCacheEnabled == true, ErrorTypes.ChromeInternetCacheFiles, chrome + @"\Cache", "*", "Chrome cache");
            yield return Tuple.Create(s.Chrome?.IsChromeTrackingCookiesEnabled == true, ErrorTypes.ChromeTrackingCookiesFiles, chrome + @"\Network", "Cookies*", "Chrome cookies");
            yield return Tuple.Create(s.Edge?.IsEdgeInternetCacheEnabled == true, ErrorTypes.EdgeInternetCacheFiles, edge + @"\Cache", "*", "Edge cache");
            yield return Tuple.Create(s.Edge?.IsEdgeTrackingCookiesEnabled == true, ErrorTypes.EdgeTrackingCookiesFiles, edge + @"\Network", "Cookies*", "Edge cookies");
            yield return Tuple.Create(s.Firefox?.IsFirefoxInternetCacheEnabled == true, ErrorTypes.FirefoxInternetCacheFiles, @"AppData\Local\Mozilla\Firefox\Profiles", "*", "Firefox cache");
            yield return Tuple.Create(s.Firefox?.IsFirefoxTrackingCookiesEnabled == true, ErrorTypes.FirefoxTrackingCookiesfiles, @"AppData\Roaming\Mozilla\Firefox\Profiles", "cookies.sqlite*", "Firefox cookies");
            yield return Tuple.Create(s.InternetExplorer?.IsIETemporaryFilesEnabled == true, ErrorTypes.IETemporaryFiles, @"AppData\Local\Microsoft\Windows\INetCache", "*", "Internet Explorer temporary files");
            yield return Tuple.Create(s.InternetExplorer?.IsIETrackingCookiesEnabled == true, ErrorTypes.IETrackingCookiesFiles, @"AppData\Roaming\Microsoft\Windows\Cookies", "*.txt", "Internet Explorer cookies");
            yield return Tuple.Create(s.Opera?.IsOperaInternetCacheEnabled == true, ErrorTypes.OperaInternetCacheFiles, @"AppData\Local\Opera Software\Opera Stable\Cache", "*", "Opera cache");
            yield return Tuple.Create(s.Opera?.IsOperaTrackingCookiesEnabled == true, ErrorTypes.OperaTrackingCookiesFiles, @"AppData\Roaming\Opera Software\Opera Stable", "Cookies*", "Opera cookies");
        }

        /// <summary>
        /// Holds nothing to release; it lets callers create the scanner in a using block.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
