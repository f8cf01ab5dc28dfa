// Stand-in for MvvmCross's static IoC entry point (MvvmCross.Platform.Mvx): each call goes to
// the process-wide MvxSimpleIoCContainer.
using System;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        /// <summary>The process-wide container, created on first use if no one initialized it.</summary>
        private static IMvxIoCProvider Provider
        {
            get { return MvxSimpleIoCContainer.Instance ?? MvxSimpleIoCContainer.Initialize(); }
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Provider.RegisterSingleton(instance);
        }

        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Provider.RegisterSingleton(constructor);
        }

        public static void RegisterSingleton(Type interfaceType, object instance)
        {
            Provider.RegisterSingleton(interfaceType, instance);
        }

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Provider.RegisterType(constructor);
        }

        public static T Resolve<T>() where T : class
        {
            return Provider.Resolve<T>();
        }

        public static T IocConstruct<T>() where T : class
        {
            return Provider.IocConstruct<T>();
        }
    }
}
