/*
 * Extends the platform navigation event provider with setup from a Xamarin.Forms NavigationPage.
 */
namespace GalneNix.Services
{
    using Telravio.Core.Navigation;
    using Xamarin.Forms;

    public interface IFormsNavigationEventWrapper : IPlatformNavigationEventProvider
    {
        void SetupFromNavigationPage(NavigationPage navigationPage);
    }
}
