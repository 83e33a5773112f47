/*
 * Maps each service interface to its implementation in an Autofac ContainerBuilder, which the host
 * program passes in before it builds its container.
 */
using Autofac;
using Services.AppScanner;
using Services.AppUpdate;
using Services.DriveShredder;
using Services.Interfaces;
using Services.Interfaces.AppScanner;
using Services.Interfaces.DriveShredder;
using Services.Interfaces.HardwareMonitor;
using Services.Rules;

namespace Services
{
    /// <summary>
    /// Registers the library's services in the container of the program that uses it.
    /// </summary>
    public static class ModuleDefinition
    {
        /// <summary>
        /// Calling this twice on one builder registers every type again, and Autofac then resolves
        /// each interface to its last registration.
        /// </summary>
        public static void ConfigureContainerBuilder(ContainerBuilder builder)
        {
            builder.RegisterType<FileScanner>().As<IFileScanner>();
            builder.RegisterType<RulesEngine>().As<IRulesEngine>();
            builder.RegisterType<AppScannerService>().As<IAppScannerService>();
            // SingleInstance makes every resolve of IDriveShredderService in the container share
            // one object. The types registered without it get a new object on each resolve.
            builder.RegisterType<DriveShredderService>().As<IDriveShredderService>().SingleInstance();
            builder.RegisterType<HardwareMonitorService>().As<IHardwareMonitorService>();
            builder.RegisterType<AppUpdateService>().As<IAppUpdateService>();
            builder.RegisterType<DatabaseUpdateService>().As<IDatabaseUpdateService>();
            builder.RegisterType<StatisticsEngine>().As<IStatisticsEngine>();
            builder.RegisterType<ReminderService>().As<IReminderService>();
            // Also single instance, so every consumer reads and writes the same settings object.
            builder.RegisterType<ApplicationSettings>().As<IApplicationSettings>().SingleInstance();
            builder.RegisterType<AdvancedSystemReportService>().As<IAdvancedSystemReportService>();
        }
    }
}
