/*
 * Gathers the advanced tools' view models for one screen and tracks which tool's tab is shown.
 * Building it also writes a small system report to the temp folder and hands that path to the
 * send-report view model, so the report file exists before that tool is used. It also sets how
 * that tool clears its form once an interaction finishes.
 */
using System;
using System.IO;
using Prism.Mvvm;
using FennoLin.Interactions;
using FennoLin.Interfaces.ViewModels;
using FennoLin.ViewModels.DriveShredder;

namespace FennoLin.ViewModels
{
    /// <summary>
    /// The advanced tools screen: its tools and the one whose tab is shown.
    /// </summary>
    public class AdvancedToolsViewModel : BindableBase
    {
        private object _currentToolViewModel;

        public AdvancedToolsViewModel(IFileShredderViewModel fileShredder, DriveShredderViewModel driveShredder,
            IRegistryDefragmentViewModel registryDefragment, IStartupOptimizerViewModel startupOptimizer,
            SendSystemReportViewModel sendSystemReport, IUninstallViewModel uninstall, ITuneupGroupViewModel tuneup)
        {
            FileShredder = fileShredder;
            DriveShredder = driveShredder;
            RegistryDefragment = registryDefragment;
            StartupOptimizer = startupOptimizer;
            SendSystemReport = sendSystemReport;
            Uninstall = uninstall;
            Tuneup = tuneup;

            // The name is the same on every run, so each construction overwrites the previous
            // report instead of adding a file.
            string reportFilePath = Path.Combine(Path.GetTempPath(), "FennoLinSystemReport.txt");
            // One fact per line; on an eight-core machine, for example, one line reads
            // "Processors: 8".
            File.WriteAllLines(reportFilePath, new[]
            {
                "OS: " + Environment.OSVersion,
                "64-bit: " + Environment.Is64BitOperatingSystem,
                "Processors: " + Environment.ProcessorCount,
                "CLR: " + Environment.Version
            });
            sendSystemReport.Notification = new SendSystemReportNotification { Title = "Send system report", ReportFilePath = reportFilePath };
            // The chained assignment gives all three fields the empty string, so the next report
            // starts from a blank form.
            sendSystemReport.FinishInteraction = () => sendSystemReport.Name = sendSystemReport.Email = sendSystemReport.Description = "";
        }

        public IFileShredderViewModel FileShredder { get; }

        public DriveShredderViewModel DriveShredder { get; }

        public IRegistryDefragmentViewModel RegistryDefragment { get; }

        public IStartupOptimizerViewModel StartupOptimizer { get; }

        public SendSystemReportViewModel SendSystemReport { get; }

        public IUninstallViewModel Uninstall { get; }

        public ITuneupGroupViewModel Tuneup { get; }

        /// <summary>
        /// The view model of the tool whose tab is shown.
        /// </summary>
        public object CurrentToolViewModel
        {
            get { return _currentToolViewModel; }
            // SetProperty raises a change only when the view model differs, so selecting the shown
            // tool again sends no notification.
            set { SetProperty(ref _currentToolViewModel, value); }
        }
    }
}
