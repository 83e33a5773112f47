/*
 * Extends the Autofac-based Prism bootstrapper so that Run builds a container holding NLog logging
 * and the popup source service as single shared instances, plus whatever ModuleDefinition
 * registers.
 */
using Autofac;
using Prism.Autofac;
using Services;
using Services.Infrastructure;
using Services.Interfaces;

namespace SydeFen
{
    class Bootstrapper : AutofacBootstrapper
    {
        protected override void ConfigureContainerBuilder(ContainerBuilder builder)
        {
            base.ConfigureContainerBuilder(builder);

            builder.RegisterType<LoggerNLog>().As<ILog>().SingleInstance();
            builder.RegisterType<PopupSourceService>().As<IPopupSourceService>().SingleInstance();
            ModuleDefinition.ConfigureContainerBuilder(builder);
        }

    }
}
