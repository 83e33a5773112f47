/*
 * Configures the Prism Autofac bootstrapper's container. It registers LoggerNLog as the single
 * ILog and PopupSourceService as the single IPopupSourceService, then lets
 * Services.ModuleDefinition register the remaining services.
 */
using Autofac;
using Services.Infrastructure;
using Services.Interfaces;
using Services.Models;

namespace DranoTo
{
    class Bootstrapper : Prism.Autofac.AutofacBootstrapper
    {
        protected override void ConfigureContainerBuilder(ContainerBuilder builder)
        {
            base.ConfigureContainerBuilder(builder);
            builder.RegisterType<LoggerNLog>().As<ILog>().SingleInstance();
            builder.RegisterType<Services.PopupSourceService>().As<IPopupSourceService>().SingleInstance();
            //registers services
            Services.ModuleDefinition.ConfigureContainerBuilder(builder);
        }
    }
}
