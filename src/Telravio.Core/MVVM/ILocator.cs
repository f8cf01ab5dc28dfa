/*
 * Service locator contract. Callers register types, instances or bulk type-to-type mappings, then
 * resolve or create instances and check whether a type is registered.
 */
using System.Collections.Generic;

namespace Telravio.Core.MVVM
{
    public interface ILocator
    {
        T Resolve<T>() where T : class;
        void Register<TService>() where TService : class;
        void Register<TService>(TService instance) where TService : class;
        /// <summary>
        /// Only the implementer is constrained to a class here; the interface parameter has no
        /// constraint.
        /// </summary>
        void Register<TImplementer,TInterface>() where TImplementer : class;
        TService CreateInstance<TService>() where TService : class;
        void RegisterMultiple(IDictionary<System.Type,System.Type> mappingsToRegister);
        bool IsRegistered<TInterface>() where TInterface : class;
    }
}
