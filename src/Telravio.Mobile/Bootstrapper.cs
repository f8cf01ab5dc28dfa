/*
 * Static holder for one ILocator. Init must run before Register, which forwards each service to
 * the locator and would otherwise dereference null.
 */
using Telravio.Core.MVVM;

namespace Telravio.Mobile
{
    public static class Bootstrapper
    {
        private static ILocator _locator;

        public static void Init(ILocator locator)
        {
            _locator = locator;
        }

        public static void Register<TService>(TService service) where TService : class
        {
            _locator.Register(service);
        }
    }
}
