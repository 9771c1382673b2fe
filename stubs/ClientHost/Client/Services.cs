// Stands in for the desktop client's service container and translator, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Shared.Ioc;
using Finkit.ManicTime.Shared.ObjectBuilding;
using Finkit.ManicTime.Shared.Plugins;

namespace Finkit.ManicTime.Client
{
    /// <summary>
    /// Has no translations loaded, so every key reads as itself.
    /// </summary>
    public class KeyTranslator : ITranslator
    {
        public static readonly KeyTranslator Instance = new KeyTranslator();

        public string Translate(string key)
        {
            return key;
        }
    }

    /// <summary>
    /// Instances are kept by the type they are registered as, in registration order; the last one serves a
    /// request. Other classes are built through their widest constructor whose arguments can all be had.
    /// </summary>
    public class ServiceContainer : IServiceRegistry, IServiceLocator, IObjectBuilder
    {
        private readonly List<KeyValuePair<Type, object>> _registrations = new List<KeyValuePair<Type, object>>();

        public ServiceContainer()
        {
            RegisterInstance<IServiceRegistry>(this);
            RegisterInstance<IServiceLocator>(this);
            RegisterInstance<IObjectBuilder>(this);
        }

        public IReadOnlyList<KeyValuePair<Type, object>> Registrations => _registrations;

        public void RegisterInstance<T>(T instance)
        {
            _registrations.Add(new KeyValuePair<Type, object>(typeof(T), instance));
        }

        public void RegisterInstance<T>()
        {
            RegisterInstance(Build<T>());
        }

        public IEnumerable<T> GetAll<T>()
        {
            return _registrations.Where(r => r.Key == typeof(T)).Select(r => (T)r.Value);
        }

        public T GetInstance<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public T Build<T>()
        {
            return (T)Build(typeof(T));
        }

        public object Build(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (constructor == null)
                throw new InvalidOperationException("Cannot build " + type.FullName + ": no constructor whose arguments are all registered.");
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        private object Resolve(Type type)
        {
            var index = _registrations.FindLastIndex(r => r.Key == type);
            return index >= 0 ? _registrations[index].Value : Build(type);
        }

        private bool CanResolve(Type type)
        {
            return _registrations.Any(r => r.Key == type) || type.IsClass && !type.IsAbstract && type != typeof(string) && type.GetConstructors().Length > 0;
        }
    }
}
