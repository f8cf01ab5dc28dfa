using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using GalneNix.Droid;
using GalneNix.Resources;
using GalneNix.VideoCall.Services;
using GalneNix.ViewModels;
using GalneNix.Views;
using IceLinkStandIn;
using Telecare.VideoCall.BusinessLayer;
using Xamarin.Forms;
using Xunit;

namespace GalneNix.Tests
{
    // Incoming video calls: a VoIP push rings, the call joins its conference through the IceLink stand-in (whose
    // remote peer is the audiologist), and every way it ends leaves no call and no call page behind.
    [Collection("app")]
    public class CallTests
    {
        private readonly RunningApp _app;
        private int _ended;

        public CallTests(RunningApp app)
        {
            _app = app;
            _app.SignIn();
            App.Locator.Resolve<IVoIPCallService>().OnCallEnded += (sender, args) => _ended++;
        }

        private static bool InProcess => App.Locator.Resolve<IVideoRemoteFittingComponent>().IsVideoCallInProcess;

        // A VoIP push as Google Play services hands it to the app's listener (on a worker thread), the audiologist
        // waiting in the conference; returns once the call rings and the app is linked to the audiologist.
        internal static CallForegroundViewModel Ring(string session, out RemotePeer audiologist)
        {
            audiologist = LocalServer.AddRemotePeer("/" + session);
            var data = new Bundle();
            data.PutString("type", "VoIP");
            data.PutString("payload", "{\"sessionId\":\"" + session + "\",\"callType\":\"VIDEO\",\"callerName\":\"Tom\",\"lastname\":\"Hughes\"}");
            Task.Run(() => new AndroidAppGcmListenerService().OnMessageReceived("gcm", data));
            var peer = audiologist;
            AppStart.Pump(() => peer.IsLinked && AppStart.Pages().OfType<CallForegroundPage>().Any(), 20);
            return (CallForegroundViewModel)AppStart.Pages().OfType<CallForegroundPage>().Single().BindingContext;
        }

        internal static ActiveCallPage Accept(CallForegroundViewModel ringing)
        {
            ringing.AcceptCommand.Execute(null);
            AppStart.Pump(() => AppStart.Pages().OfType<ActiveCallPage>().Any());
            var page = AppStart.Pages().OfType<ActiveCallPage>().Single();
            // As the platform puts the page on screen: with the renderer the head exports for it.
            var renderer = Activator.CreateInstance(Xamarin.Forms.Internals.Registrar.Registered.GetHandlerType(page.GetType()));
            ((Xamarin.Forms.Platform.Android.PageRenderer)renderer).SetElement(page);
            return page;
        }

        // The call is over: no call page, the app out of the conference, ended once.
        private void AssertEnded(RemotePeer audiologist)
        {
            AppStart.Pump(() => !AppStart.Pages().Any(page => page is CallForegroundPage || page is ActiveCallPage)
                && LocalServer.UsersIn(audiologist.ConferenceChannel).All(user => user.UserId == audiologist.UserId) && _ended > 0);
            ActivityHost.PumpFor(TimeSpan.FromSeconds(1));
            Assert.Equal(1, _ended);
            Assert.False(audiologist.IsLinked);
            Assert.False(InProcess);
        }

        private static bool Published(string session, string json) =>
            LocalServer.Publications.Any(p => p.Channel == "/manual-signalling/" + session + "/metadata" && p.DataJson.Replace(" ", "") == json);

        [Fact]
        public void AVoipPushRingsTheIncomingCall()
        {
            var rings = ActivityHost.RecordedOf(CallKind.PlayRingtone).Count;

            var ringing = Ring("call-push", out var audiologist);

            Assert.Equal("Tom Hughes", ringing.FitterName);
            Assert.Equal(AppResources.VideoCallPushMessage, ringing.CallInfoStr);
            Assert.Equal(rings + 1, ActivityHost.RecordedOf(CallKind.PlayRingtone).Count);
            // The connection comes from the backend's video-call configuration, the session from the push.
            Assert.Equal("http://127.0.0.1:8089/websync.ashx", App.Locator.Resolve<IVoIPCallService>().GetVoIPModel().Object.WebsyncUrl);
            ringing.DeclineCommand.Execute(null);
            AssertEnded(audiologist);
        }

        [Fact]
        public void AnAcceptedCallIsJoinedItsControlsReachTheCallAndHangingUpEndsIt()
        {
            var ringing = Ring("call-accepted", out var audiologist);
            var stops = ActivityHost.RecordedOf(CallKind.StopRingtone).Count;

            var page = Accept(ringing);

            Assert.Equal(stops + 1, ActivityHost.RecordedOf(CallKind.StopRingtone).Count);
            Assert.True(InProcess);
            Assert.True(audiologist.IsLinked);
            // The page's container reached the component: the joined call's media started and the audiologist was told.
            Assert.True(Published("call-accepted", "{\"callState\":\"join\"}"));
            foreach (var control in new[] { page.muteButton, page.muteButton, page.muteVideo, page.muteVideo })
            {
                ((IButtonController)control).SendClicked();
            }
            Assert.True(Published("call-accepted", "{\"audioMuted\":true}") && Published("call-accepted", "{\"audioMuted\":false}"));
            Assert.True(Published("call-accepted", "{\"videoMuted\":true}") && Published("call-accepted", "{\"videoMuted\":false}"));

            ((IButtonController)page.disconnectButton).SendClicked();

            AssertEnded(audiologist);
            Assert.True(Published("call-accepted", "{\"callState\":\"leave\"}"));
        }

        [Fact]
        public void DecliningEndsTheCall()
        {
            var ringing = Ring("call-declined", out var audiologist);

            ringing.DeclineCommand.Execute(null);

            AssertEnded(audiologist);
            Assert.False(Published("call-declined", "{\"callState\":\"join\"}"));
        }

        [Fact]
        public void ACallNobodyAnswersEndsWhenTheRingingTimesOut()
        {
            var ringing = Ring("call-unanswered", out var audiologist);

            // The ringing's timer falls due as if its time had passed.
            Looper.MainLooper.SkipAhead(TimeSpan.FromSeconds(Constants.VideoCallAcceptanceTimeOutDuration - 1));
            ActivityHost.PumpFor(TimeSpan.FromMilliseconds(300));
            Assert.Contains(AppStart.Pages(), page => page is CallForegroundPage);
            Looper.MainLooper.SkipAhead(TimeSpan.FromSeconds(1));

            AssertEnded(audiologist);
        }

        [Fact]
        public void TheAudiologistHangingUpEndsTheCall()
        {
            Accept(Ring("call-remote-end", out var audiologist));

            audiologist.Leave();

            AssertEnded(audiologist);
        }

        [Fact]
        public void ALostConnectionEndsTheCallWithThePopUp()
        {
            Accept(Ring("call-lost", out var audiologist));

            audiologist.DropLinks();

            AssertEnded(audiologist);
            var popUp = AppStart.Pages().OfType<ContentPage>().Single(page => page.Title == AppResources.VideoCallDown);
            ((IButtonController)((StackLayout)popUp.Content).Children.OfType<Button>().Single()).SendClicked();
            AppStart.Pump(() => !AppStart.Pages().Contains(popUp));
        }
    }
}
