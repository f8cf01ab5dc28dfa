using System.Linq;
using Android.Content;
using GalneNix.Views;
using Xamarin.Forms;
using Xunit;

namespace GalneNix.Tests
{
    [Collection("app")]
    public class DeepLinkTests
    {
        private readonly RunningApp _app;

        public DeepLinkTests(RunningApp app)
        {
            _app = app;
        }

        [Fact]
        public void AChatLinkOpensTheChatWithTheAudiologist()
        {
            _app.SignIn();

            // As Android delivers a link to the running single-task activity.
            _app.Activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse("x-brivivia-telecare://chat")));

            AppStart.Pump(() => App.Instance.MainPage is NavigationPage navigation
                && navigation.Navigation.NavigationStack.Concat(navigation.Navigation.ModalStack).OfType<ChatPage>().Any(), 20);
        }
    }
}
