using Autofac;
using Services.AppScanner;
using Services.Interfaces;
using Services.Interfaces.AppScanner;
using Services.Rules;

namespace Services
{
    /// <summary>
    /// Registers the library's services in the container of the program that uses it.
    /// </summary>
    public static class ModuleDefinition
    {
        public static void ConfigureContainerBuilder(ContainerBuilder builder)
        {
            builder.RegisterType<FileScanner>().As<IFileScanner>();
            builder.RegisterType<RulesEngine>().As<IRulesEngine>();
            builder.RegisterType<AppScannerService>().As<IAppScannerService>();
        }
    }
}
