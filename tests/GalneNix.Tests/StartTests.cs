using System.Linq;
using Android.App;
using GalneNix.Services;
using GalneNix.Views;
using Xunit;

namespace GalneNix.Tests
{
    public class StartTests
    {
        [Fact]
        public void ALauncherTapBuildsTheAppAndShowsTheFirstPage()
        {
            var activity = AppStart.Launch("http://127.0.0.1:9");

            Assert.Same(activity.FormsApplication, App.Instance);
            Assert.True(App.Locator.Resolve<ILifeCycleService>().IsInitialized());
            AppStart.Pump(() => App.Instance.MainPage is Xamarin.Forms.NavigationPage);
            Assert.IsType<OnBoardingPage>(((Xamarin.Forms.NavigationPage)App.Instance.MainPage).RootPage);
        }
    }
}
