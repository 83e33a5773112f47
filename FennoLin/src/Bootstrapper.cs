/*
 * Fills the Autofac builder that Run() turns into the container, which App.OnStartup reads back
 * through ServiceLocator to resolve the shell. Shared infrastructure is registered first, then the
 * Services module, then the app's own services and view models.
 */
using Autofac;
using Prism.Autofac;
using Services;
using Services.Infrastructure;
using Services.Interfaces;
using FennoLin.Interfaces;
using FennoLin.Interfaces.ViewModels;
using FennoLin.ViewModels;
using FennoLin.ViewModels.AppUpdate;
using FennoLin.ViewModels.DriveShredder;
using FennoLin.Views;

namespace FennoLin
{
    /// <summary>
    /// Registers the Services library and the app's view models; the screens' view models are
    /// single shared instances, so the views that resolve them see the ones they show.
    /// </summary>
    class Bootstrapper : AutofacBootstrapper
    {
        protected override void ConfigureContainerBuilder(ContainerBuilder builder)
        {
            // Runs first because Autofac resolves the last registration of a service, so the
            // registrations below win over any base one for the same type.
            base.ConfigureContainerBuilder(builder);

            builder.RegisterType<LoggerNLog>().As<ILog>().SingleInstance();
            builder.RegisterType<PopupSourceService>().As<IPopupSourceService>().SingleInstance();
            ModuleDefinition.ConfigureContainerBuilder(builder);

            builder.RegisterType<InteractionService>().As<IInteractionService>().SingleInstance();
            // Also registered as itself, because App resolves ShellViewModel by its class.
            builder.RegisterType<ShellViewModel>().AsSelf().As<IShellViewModel>().SingleInstance();
            builder.RegisterType<ContactViewModel>().As<IContactViewModel>().SingleInstance();
            builder.RegisterType<SettingsViewModel>().As<ISettingsViewModel>().SingleInstance();
            builder.RegisterType<ScanRepairViewModel>().As<IScanRepairViewModel>().SingleInstance();
            builder.RegisterType<FileShredderViewModel>().As<IFileShredderViewModel>().SingleInstance();
            builder.RegisterType<UninstallViewModel>().As<IUninstallViewModel>().SingleInstance();
            builder.RegisterType<TuneupGroupViewModel>().As<ITuneupGroupViewModel>().SingleInstance();
            builder.RegisterType<StartupOptimizerViewModel>().As<IStartupOptimizerViewModel>().SingleInstance();
            builder.RegisterType<RegistryDefragmentViewModel>().As<IRegistryDefragmentViewModel>().SingleInstance();
            // With no As, Autofac exposes it only as its own class.
            builder.RegisterType<DriveShredderViewModel>().SingleInstance();
            // No SingleInstance, so each resolve builds a new instance.
            builder.RegisterType<SendSystemReportViewModel>();
            builder.RegisterType<AdvancedToolsViewModel>().SingleInstance();
            builder.RegisterType<AppUpdateMainViewModel>().SingleInstance();
        }
    }
}
