using System;
using Xunit;

namespace GalneNix.Tests
{
    // The app started once for the tests that drive it, as one phone runs one app process, with the backend stand-in.
    public sealed class RunningApp : IDisposable
    {
        internal BackendProcess Backend { get; } = new BackendProcess();

        public GalneNix.Droid.MainActivity Activity { get; }

        public RunningApp()
        {
            Activity = AppStart.Launch(Backend.Url);
        }

        private bool _signedIn;

        public void SignIn()
        {
            if (_signedIn) return;
            AppStart.SignIn();
            _signedIn = true;
        }

        public void Dispose()
        {
            Backend.Dispose();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<RunningApp>
    {
    }
}
