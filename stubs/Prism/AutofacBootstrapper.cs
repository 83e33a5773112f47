// Stand-in for Prism's AutofacBootstrapper (Prism is not served): Run() builds the Autofac container,
// makes it resolvable as IContainer and sets CommonServiceLocator's ServiceLocator on it.
using System;
using System.Collections.Generic;
using Autofac;
using CommonServiceLocator;

namespace Prism.Autofac
{
    public abstract class AutofacBootstrapper
    {
        /// <summary>
        /// Run here only builds the container and sets the service locator. Prism's Run also
        /// creates the logger, module catalog and shell, and initializes the modules.
        /// </summary>
        public void Run()
        {
            var builder = new ContainerBuilder();
            ConfigureContainerBuilder(builder);
            IContainer container = null;
            builder.Register(c => container).As<IContainer>().ExternallyOwned();
            container = builder.Build();
            ServiceLocator.SetLocatorProvider(() => new AutofacServiceLocator(container));
        }

        protected virtual void ConfigureContainerBuilder(ContainerBuilder builder)
        {
        }

        private class AutofacServiceLocator : ServiceLocatorImplBase
        {
            private readonly IContainer _container;

            public AutofacServiceLocator(IContainer container)
            {
                _container = container;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return key == null ? _container.Resolve(serviceType) : _container.ResolveNamed(key, serviceType);
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return (IEnumerable<object>)_container.Resolve(typeof(IEnumerable<>).MakeGenericType(serviceType));
            }
        }
    }
}
