// Stand-in for MvvmCross's IoC provider contract (MvvmCross.Platform.IoC.IMvxIoCProvider) and its
// options class MvxIocOptions: the registration and resolution calls the cloud programmer (CloudProMobile) makes.
using System;

namespace MvvmCross.Platform.IoC
{
    public interface IMvxIoCProvider
    {
        /// <summary>Every Resolve of T returns this instance.</summary>
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;

        /// <summary>The first Resolve of T calls the factory; every Resolve returns that one result.</summary>
        void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;

        /// <summary>Every Resolve of the given type returns this instance.</summary>
        void RegisterSingleton(Type interfaceType, object instance);

        /// <summary>Every Resolve of T calls the factory again and returns a new result.</summary>
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;

        /// <summary>The registered service; throws when T is not registered.</summary>
        T Resolve<T>() where T : class;

        /// <summary>
        /// Creates a new T through its public constructor with the most parameters that can all be
        /// resolved from the registrations (parameters with a default value may stay unresolved).
        /// </summary>
        T IocConstruct<T>() where T : class;
    }

    /// <summary>Options of the container. The stand-in has no settings.</summary>
    public class MvxIocOptions
    {
    }
}
