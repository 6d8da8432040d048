// Stand-in for Toolbox.Portable's service container (not served by NuGet): called members only.
using System;
using System.Collections.Generic;

namespace Toolbox.Portable.Infrastructure
{
    public static class ServiceContainer
    {
        private static readonly Dictionary<Type, Func<object>> Factories = new Dictionary<Type, Func<object>>();
        private static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (Factories)
            {
                Factories[typeof(T)] = () => service;
                Instances[typeof(T)] = service;
            }
        }

        /// <summary>
        /// The factory runs on the first resolve, so it may use services registered after it.
        /// </summary>
        public static void Register<T>(Func<T> factory)
        {
            lock (Factories)
            {
                Factories[typeof(T)] = () => factory();
                Instances.Remove(typeof(T));
            }
        }

        public static T Resolve<T>() => Resolve<T>(false);

        /// <summary>
        /// With newInstance false the one shared instance is returned; with true a factory builds
        /// a fresh one. An unregistered type throws.
        /// </summary>
        public static T Resolve<T>(bool newInstance)
        {
            Func<object> factory;
            lock (Factories)
            {
                if (!Factories.TryGetValue(typeof(T), out factory))
                {
                    throw new InvalidOperationException("No service registered for " + typeof(T).FullName);
                }
                if (!newInstance && Instances.TryGetValue(typeof(T), out var instance))
                {
                    return (T)instance;
                }
            }
            var created = (T)factory();
            if (!newInstance)
            {
                lock (Factories)
                {
                    Instances[typeof(T)] = created;
                }
            }
            return created;
        }
    }
}
