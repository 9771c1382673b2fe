/*
 * Collects assemblies, Autofac modules and ready-made objects through chained With calls, then
 * builds one Autofac container from them in Configure and wraps it as a service locator.
 * Registration order sets precedence: supplied instances, the container itself, the SQLite
 * provider and the startup services come first, scanned assembly types are added without
 * displacing those defaults, and modules are registered last. Configure may be called only once
 * per configurator.
 */
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Finkit.ManicTime.Shared.Helpers;
using Finkit.ManicTime.Shared.Ioc;
using Finkit.ManicTime.Shared.StartupServices;
using Shared.Storage.Sqlite;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CyveTor.Client.Win.Migrator.Infrastructure
{
    public class ApplicationConfigurator
    {
        private readonly List<Assembly> assemblies = new List<Assembly>();
        /// <summary>
        /// Maps each supplied object to the service types it is exposed as; adding the same object
        /// again appends to its existing list instead of registering the object twice.
        /// </summary>
        private readonly Dictionary<object, List<Type>> instances = new Dictionary<object, List<Type>>();
        private readonly List<IModule> modules = new List<IModule>();
        private bool isConfigured;

        public ApplicationConfigurator WithAssembly(Assembly assembly)
        {
            // Duplicate assemblies are rejected, but modules and instances get no such check.
            if (this.assemblies.Contains(assembly))
                throw new InvalidOperationException(string.Format("Assembly {0} was already added.", assembly));
            this.assemblies.Add(assembly);
            return this;
        }

        public ApplicationConfigurator WithModule(IModule module)
        {
            this.modules.Add(module);
            return this;
        }

        public ApplicationConfigurator WithInstance(object instance)
        {
            return this.WithInstance(instance, new[] { instance.GetType() });
        }

        public ApplicationConfigurator WithInstance<TService>(object instance)
        {
            return this.WithInstance(instance, new[] { typeof(TService) });
        }

        public ApplicationConfigurator WithInstance(object instance, params Type[] serviceTypes)
        {
            if (instance == null)
                throw new ArgumentNullException("instance");
            List<Type> typeList;
            if (!this.instances.TryGetValue(instance, out typeList))
            {
                typeList = new List<Type>();
                this.instances.Add(instance, typeList);
            }
            typeList.AddRange(serviceTypes);
            return this;
        }

        public IServiceLocator Configure()
        {
            if (this.isConfigured)
                throw new InvalidOperationException("Configuration was done already.");
            IContainer container = null;
            var builder = new ContainerBuilder();
            this.instances.Each(pair => builder.RegisterInstance(pair.Key).As(pair.Value.ToArray()));
            // The lambda reads the captured variable only when the container is resolved, which
            // happens after Build assigns it below; ExternallyOwned stops the container from
            // disposing itself.
            builder.Register<IContainer>(_ => container).As<IContainer>().ExternallyOwned().SingleInstance();
            builder.RegisterType<SqliteSqlDatabaseProvider>().AsSelf().SingleInstance();
            builder.RegisterStartupServices();
            this.RegisterComponents(builder);
            // Modules come after the scan, so their registrations win over the scanned ones.
            this.modules.Each(module => builder.RegisterModule(module));
            container = builder.Build(ContainerBuildOptions.None);
            this.isConfigured = true;
            return new AutofacServiceLocator(container);
        }

        private void RegisterComponents(ContainerBuilder containerBuilder)
        {
            foreach (Assembly assembly in this.assemblies)
                containerBuilder.RegisterAssemblyTypes(assembly).Where(type => type.GetConstructors().Length > 0).PreserveExistingDefaults();
        }
    }
}
