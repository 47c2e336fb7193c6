// Stands in for XLabs.IoC (namespace XLabs.Ioc), which no registry serves: the Resolver the pages ask
// for IDevice and IMediaPicker. The desktop head fills it with Resolver.Register<T>(instance), as the
// phone heads filled XLabs' SimpleContainer.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
    public static class Resolver
    {
        static readonly object Sync = new object();
        static readonly Dictionary<Type, object> Registrations = new Dictionary<Type, object>();

        /// <summary>Registers <paramref name="instance"/> as the answer for T, replacing any earlier one.</summary>
        public static void Register<T>(T instance) where T : class
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            lock (Sync) Registrations[typeof(T)] = instance;
        }

        /// <summary>The instance registered for T, or null when none is (as XLabs' SimpleContainer answered).</summary>
        public static T Resolve<T>() where T : class
        {
            lock (Sync)
                return Registrations.TryGetValue(typeof(T), out var instance) ? (T)instance : null;
        }
    }
}
