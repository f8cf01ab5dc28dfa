using System.Linq;
using Android.App;
using GalneNix.Services;
using GalneNix.Views;
using Xunit;

namespace GalneNix.Tests
{
    [Collection("app")]
    public class StartTests
    {
        private readonly RunningApp _app;

        public StartTests(RunningApp app)
        {
            _app = app;
        }

        [Fact]
        public void ALauncherTapBuildsTheAppAndShowsTheFirstPage()
        {
            var activity = _app.Activity;

            Assert.Same(activity.FormsApplication, App.Instance);
            Assert.True(App.Locator.Resolve<ILifeCycleService>().IsInitialized());
            AppStart.Pump(() => App.Instance.MainPage is Xamarin.Forms.NavigationPage);
            Assert.IsType<OnBoardingPage>(((Xamarin.Forms.NavigationPage)App.Instance.MainPage).RootPage);
        }
    }
}
