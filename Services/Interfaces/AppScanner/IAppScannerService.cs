using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Services.Models;

namespace Services.Interfaces.AppScanner
{
    public enum AppScanProgressEventTpye
    {
        ScanCompleted
    }

    public class AppScanProgressEventArgs : EventArgs
    {
        public AppScanProgressEventTpye Type { get; set; }

        /// <summary>
        /// The errors found, FileFix ones among them.
        /// </summary>
        public List<object> Errors { get; set; }
    }

    public interface IAppScannerService
    {
        event EventHandler<AppScanProgressEventArgs> AppScanProgressUpdated;

        /// <summary>
        /// The known applications that are on this machine.
        /// </summary>
        List<ApplicationDefinition> GetApplicationsToScan();

        /// <summary>
        /// Finds the applications' junk files and raises ScanCompleted with them.
        /// </summary>
        Task ScanApplications(List<ApplicationDefinition> applications, CancellationToken token);
    }
}
