// Stands in for MvvmCross: the static Mvx entry point to the IoC container.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        static IMvxIoCProvider _ioc;
        /// <summary>
        /// The first read here creates an empty container, so calls work without any setup; in
        /// MvvmCross the provider comes from the app's setup and is not there before that setup
        /// runs.
        /// </summary>
        public static IMvxIoCProvider IoCProvider { get => _ioc ??= new MvxIoCProvider(); set => _ioc = value; }
        public static T Resolve<T>() where T : class => IoCProvider.Resolve<T>();
        public static bool TryResolve<T>(out T resolved) where T : class => IoCProvider.TryResolve(out resolved);
        public static bool CanResolve<T>() where T : class => IoCProvider.CanResolve<T>();
        public static void RegisterSingleton<T>(T instance) where T : class => IoCProvider.RegisterSingleton(instance);
        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => IoCProvider.LazyConstructAndRegisterSingleton<TInterface, TType>();
        public static T IocConstruct<T>() where T : class => IoCProvider.IoCConstruct<T>();
    }
}
