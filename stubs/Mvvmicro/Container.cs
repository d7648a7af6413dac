// Stand-in for Mvvmicro's Container (the package is not served here): a factory per type, as Briteren calls it.
using System;
using System.Collections.Generic;

namespace Mvvmicro
{
    public class Container
    {
        public static Container Default { get; } = new Container();

        private readonly Dictionary<Type, Func<Container, object>> factories = new Dictionary<Type, Func<Container, object>>();

        /// <summary>
        /// Registers the factory Get calls; with overwrite false a type already registered keeps its factory.
        /// </summary>
        public void Register<T>(Func<Container, T> factory, bool overwrite = true)
        {
            lock (factories)
            {
                if (overwrite || !factories.ContainsKey(typeof(T)))
                    factories[typeof(T)] = c => factory(c);
            }
        }

        public T Get<T>()
        {
            Func<Container, object> factory;
            lock (factories)
            {
                if (!factories.TryGetValue(typeof(T), out factory))
                    throw new KeyNotFoundException(typeof(T).FullName + " is not registered");
            }
            return (T)factory(this);
        }
    }
}
