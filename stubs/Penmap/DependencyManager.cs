// Stand-in for Penmap's service locator (Brimeto.Penmap.DependencyInjection.DependencyManager).
using System;
using System.Collections.Concurrent;

namespace Brimeto.Penmap.DependencyInjection
{
    public static class DependencyManager
    {
        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// The host registers each service once at start-up; a later registration replaces the earlier one.
        /// </summary>
        public static void Register<T>(T service)
        {
            services[typeof(T)] = service;
        }

        public static T Get<T>()
        {
            if (!services.TryGetValue(typeof(T), out object service))
                throw new InvalidOperationException("No " + typeof(T).FullName + " is registered.");
            return (T)service;
        }
    }
}
