/*
 * Lists the applications from the data file whose folders exist under the current user's folder,
 * and scans their junk locations on a worker thread. The task returns no results. They arrive in
 * one ScanCompleted event raised on that worker thread just before the task ends, so callers must
 * subscribe before calling ScanApplications. GenericFileScanUtils.CURRENT_USER must be set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Services.Definitions;
using Services.Interfaces.AppScanner;
using Services.Models;
using Services.Rules;
using Services.Utils;

namespace Services.AppScanner
{
    /// <summary>
    /// Scans the applications of Data\Applications.json found in GenericFileScanUtils.CURRENT_USER.
    /// </summary>
    public class AppScannerService : IAppScannerService
    {
        public event EventHandler<AppScanProgressEventArgs> AppScanProgressUpdated;

        public List<ApplicationDefinition> GetApplicationsToScan()
        {
            // Without a user folder there is nothing to resolve folders against, so the list is
            // empty.
            if (string.IsNullOrEmpty(GenericFileScanUtils.CURRENT_USER))
                return new List<ApplicationDefinition>();
            return JsonConvert.DeserializeObject<List<ApplicationDefinition>>(File.ReadAllText(RulesEngine.DataFile("Applications.json")))
                .Where(a => Directory.Exists(GenericFileScanUtils.CombinePath(GenericFileScanUtils.CURRENT_USER, a.Folder)))
                .ToList();
        }

        public Task ScanApplications(List<ApplicationDefinition> applications, CancellationToken token)
        {
            return Task.Run(() =>
            {
                var errors = new List<object>();
                foreach (ApplicationDefinition application in applications)
                {
                    // On cancellation this exception ends the task as cancelled, and the
                    // completion event is never raised.
                    token.ThrowIfCancellationRequested();
                    string folder = GenericFileScanUtils.CombinePath(GenericFileScanUtils.CURRENT_USER, application.Folder);
                    errors.AddRange(application.Junk
                        .Select(j => GenericFileScanUtils.ScanFolder(GenericFileScanUtils.CombinePath(folder, j.Folder), j.FilePattern,
                            j.IncludeSubFolders, ErrorTypes.ApplicationFiles, application.Name + " junk files"))
                        .Where(f => f != null));
                }
                AppScanProgressUpdated?.Invoke(this, new AppScanProgressEventArgs { Type = AppScanProgressEventTpye.ScanCompleted, Errors = errors });
            }, token);
        }
    }
}
