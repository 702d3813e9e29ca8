// Stands in for MvvmCross.IoC: the IoC container with singletons, lazy singletons, types and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class;
        void RegisterSingleton(Type type, object instance);
        void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void RegisterType<TInterface>(Func<TInterface> factory) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class;
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message) { }
    }

    // Each registration yields the object for a request; singletons keep their first result.
    public class MvxIoCProvider : IMvxIoCProvider
    {
        readonly Dictionary<Type, Func<object>> _map = new Dictionary<Type, Func<object>>();

        void Set(Type type, Func<object> factory) { lock (_map) _map[type] = factory; }

        static Func<object> Once(Func<object> factory)
        {
            var lazy = new Lazy<object>(factory, true);
            return () => lazy.Value;
        }

        public bool CanResolve<T>() where T : class { lock (_map) return _map.ContainsKey(typeof(T)); }
        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));
        public object Resolve(Type type) => TryResolve(type, out var resolved) ? resolved : throw new MvxIoCResolveException("Failed to resolve type " + type.FullName);

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var ok = TryResolve(typeof(T), out var obj);
            resolved = obj as T;
            return ok;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> factory;
            lock (_map) _map.TryGetValue(type, out factory);
            resolved = factory?.Invoke();
            return factory != null;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        // Uses the public constructor with the most parameters this container (or their defaults) can fill.
        public object IoCConstruct(Type type)
        {
            // This stub tries constructors from most to fewest parameters and falls back when one
            // can't be filled; MvvmCross takes only the widest public constructor and throws when
            // its parameters don't resolve.
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = ctor.GetParameters();
                var args = new object[parameters.Length];
                var ok = true;
                for (var i = 0; i < parameters.Length && ok; i++)
                    if (TryResolve(parameters[i].ParameterType, out var arg))
                        args[i] = arg;
                    else if (parameters[i].HasDefaultValue)
                        args[i] = parameters[i].DefaultValue;
                    else
                        ok = false;
                if (ok)
                    return ctor.Invoke(args);
            }
            throw new MvxIoCResolveException("Failed to construct " + type.FullName + ": no constructor whose parameters resolve");
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class => RegisterSingleton(typeof(TInterface), instance);
        public void RegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class => Set(typeof(TInterface), Once(factory));
        public void RegisterSingleton(Type type, object instance) => Set(type, () => instance);
        public void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface => Set(typeof(TInterface), () => IoCConstruct(typeof(TType)));
        public void RegisterType<TInterface>(Func<TInterface> factory) where TInterface : class => Set(typeof(TInterface), factory);
        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Set(typeof(TInterface), Once(() => IoCConstruct(typeof(TType))));
        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class => Set(typeof(TInterface), Once(factory));
    }
}
