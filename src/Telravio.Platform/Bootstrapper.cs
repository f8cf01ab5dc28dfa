/*
 * Registers the platform info service in the given locator and stores the executing platform on
 * it. On iOS it also loads the Telravio.Mobile.iOS assembly by name and calls that assembly's
 * static Bootstrapper.Init with the same locator, so the iOS code registers into the same
 * container.
 */
using System.Linq;
using System.Reflection;
using Telravio.Core.MVVM;
using Telravio.Platform.Services;
using Foundation.Core.BusinessLayer.Configuration;

namespace Telravio.Platform
{
    /// <summary>
    ///   Simple bootstrapper for the Platform library.
    /// 
    /// Registers all needed services and initializes the platform specific implementation.
    /// </summary>
    public static class Bootstrapper
    {
        #region Methods

        public static void Init(ILocator locator, EnumPlatform executingPlatform)
        {
            locator.Register<PlatformInfoService, IPlatformInfoService>();

            // Resolve has to come after Register. The platform value sits on the resolved
            // instance, so later callers see it only if the locator hands back that same instance.
            locator.Resolve<IPlatformInfoService>().ExecutingPlatform = executingPlatform;

            if (Equals(executingPlatform, EnumPlatform.iOS))
            {
                HandleInitiOSImplementation(locator);
            }
        }

        #endregion

        private static void HandleInitiOSImplementation(ILocator locator)
        {
            // Both FirstOrDefault lookups return null when no match is found, and the following
            // member access would then throw.
            var initMethod =
                Assembly.Load(new AssemblyName("Telravio.Mobile.iOS"))
                        .DefinedTypes.FirstOrDefault(type => Equals(type.Name, "Bootstrapper"))
                        .DeclaredMethods.FirstOrDefault(method => Equals(method.Name, "Init"));

            // The null target invokes Init as a static method, passing the locator as its only
            // argument.
            initMethod.Invoke(null, new object[] { locator });
        }
    }
}
