/*
 * Checks the app's start on the one running app all "app" collection tests share: a launcher start
 * builds the Forms app and shows onboarding first, and a chat link handed to the running activity
 * opens the chat page.
 */
using System.Linq;
using Android.App;
using Android.Content;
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

        [Fact]
        public void AChatLinkOpensTheChatWithTheAudiologist()
        {
            // RunningApp signs in only once, so this is skipped when an earlier test already
            // signed in.
            _app.SignIn();

            // As Android delivers a link to the running single-task activity.
            _app.Activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse("x-brivivia-telecare://chat")));

            AppStart.Pump(() => App.Instance.MainPage is Xamarin.Forms.NavigationPage && AppStart.Pages().OfType<ChatPage>().Any(), 20);
        }
    }
}
