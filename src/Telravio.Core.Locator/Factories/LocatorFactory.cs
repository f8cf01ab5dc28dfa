using Telravio.Core.Locator.Services;
using Telravio.Core.MVVM;
using Autofac;

namespace Telravio.Core.Locator.Factories
{
    /// <summary>
    ///     Low-level service that finds concrete implementations of different interfaces
    /// </summary>
    public class LocatorFactory
    {
        public static ILocator CreateLocator()
        {
            // A null container makes LocatorService create an empty one.
            return CreateLocatorFromExistingAutofac(null);
        }

        /// <summary>
        /// LocatorService stays internal, so callers only get it as an ILocator from these methods.
        /// </summary>
        public static ILocator CreateLocatorFromExistingAutofac(IContainer container)
        {
            return new LocatorService(container);
        }
    }
}
