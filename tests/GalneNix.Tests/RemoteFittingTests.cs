using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using BluetoothLE.Core.BusinessLayer.Communication;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.PublicServices;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using FitAppBaseShared.CloudPro;
using GalneNix.Droid;
using GalneNix.Resources;
using GalneNix.Views;
using MvvmCross.Platform;
using MyHearing.Core;
using Newtonsoft.Json;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Telecare.VideoCall.BusinessLayer;
using Xamarin.Forms;
using Xunit;

namespace GalneNix.Tests
{
    [Collection("app")]
    public class RemoteFittingTests : IDisposable
    {
        private readonly RunningApp _app;
        private readonly CloudProgrammingTests.Hub _hub = new CloudProgrammingTests.Hub();
        private readonly Guid _connexx = Guid.NewGuid(), _patient = Guid.NewGuid();
        private readonly IVideoRemoteFittingComponent _session;

        public RemoteFittingTests(RunningApp app)
        {
            _app = app;
            _app.SignIn();
            // The app's programmer in a container of its own, as at the app's start (other tests make programmers
            // too), reaching the hub the test plays.
            ((CloudProgrammerService)App.Locator.Resolve<ICloudProgrammerService>()).Init();
            Mvx.RegisterSingleton<IHubConnectionWrapperFactory>(_hub);
            // A remote fitting runs during the video call with the audiologist, with the hearing aids paired.
            _session = App.Locator.Resolve<IVideoRemoteFittingComponent>();
            _session.IsVideoCallInProcess = true;
            Assert.Equal(EnumBlePairingStatus.PairingSuccess, AppStart.Pair());
        }

        public void Dispose()
        {
            _session.IsVideoCallInProcess = false;
            AppStart.Unpair();
        }

        private Dictionary<string, string> Fields => new Dictionary<string, string>
        {
            { "relayUrl", "http://127.0.0.1:5090" }, { "hubName", "fittinghub" }, { "channelToken", "token-1" },
            { "connexxId", _connexx.ToString() }, { "patientId", _patient.ToString() }
        };

        private object[] Invoked(string method)
        {
            return _hub.Calls().LastOrDefault(c => c.Item1 == method)?.Item2;
        }

        private static Xamarin.Forms.Button ConsentOk()
        {
            var alert = App.Instance.MainPage?.Navigation.ModalStack.LastOrDefault() as ContentPage;
            return (alert?.Content as StackLayout)?.Children.OfType<Xamarin.Forms.Button>().FirstOrDefault(b => b.Text == AppResources.CaptionOk);
        }

        // The fitting as the hub runs it once the app is on its way: registration, the consent asked and given, the end.
        private void RunUntilTheHubEndsIt()
        {
            Signal(RunUntilConsented().SessionId, CloudProSignal.EndFittingSession);
            AssertTheSessionIsOver();
        }

        // The hub signals the app in the session.
        private void Signal(Guid session, CloudProSignal signal)
        {
            _hub.Send("SignalReceived", "cxx", new CloudProSignalDto { SessionId = session, MessageId = Guid.NewGuid(), SignalToExecute = signal });
        }

        private ConfirmationRequestDto RunUntilConsented()
        {
            AppStart.Pump(() => Invoked("RegisterClientWithNotification") != null, 20);
            Assert.Equal("http://127.0.0.1:5090", _hub.Url);
            Assert.Equal("fittinghub", _hub.HubName);
            Assert.Equal("token-1", _hub.Headers["ChannelToken"]);
            Assert.Equal(new object[] { _connexx, _patient }, Invoked("RegisterClientWithNotification"));
            Assert.Equal(_connexx, _session.ConnexxId);

            var consent = new ConfirmationRequestDto { SessionId = Guid.NewGuid(), MessageId = Guid.NewGuid(), HcpName = "Dr. Ear", Timeout = 30000 };
            _hub.Send("ConfirmationRequestReceived", "cxx", consent);
            Xamarin.Forms.Button ok = null;
            AppStart.Pump(() => (ok = ConsentOk()) != null);
            ok.SendClicked();
            AppStart.Pump(() => Invoked("ConfirmationRequestAnswer") != null);
            Assert.Equal(ConfirmationResult.Confirmed, ((ConfirmationRequestAnswerDto)Invoked("ConfirmationRequestAnswer")[2]).Result);
            return consent;
        }

        // The session is over: cleared, and the hearing aids back on Bluetooth.
        private void AssertTheSessionIsOver()
        {
            AppStart.Pump(() => !_session.IsFittingSessionInProcess && _session.ConnexxId == Guid.Empty);
            // Ten seconds on the app pairs the hearing aids again (and, told they are paired, once more).
            var aids = App.Locator.Resolve<PairedHis>();
            AppStart.Pump(() => !App.Locator.Resolve<IDeviceAccess>().IsAcousticMode, 15);
            var paired = DateTime.UtcNow;
            AppStart.Pump(() => DateTime.UtcNow > paired.AddSeconds(2));
            Assert.Equal(DeviceState.Connected, aids.LeftHi?.State);
            Assert.Equal(DeviceState.Connected, aids.RightHi?.State);
        }

        [Fact]
        public void AFittingPushRegistersTheAppAtTheHubItNamesUntilTheHubEndsTheSession()
        {
            var push = new Bundle();
            push.PutString("type", "CxxRemoteFitting");
            foreach (var field in Fields) push.PutString(field.Key, field.Value);

            // As the push transport hands it over: to the app's listener service, on a worker thread.
            Task.Run(() => new AndroidAppGcmListenerService().OnMessageReceived("gcm", push));

            RunUntilTheHubEndsIt();
        }

        private void OpenTheFittingLink()
        {
            var link = "x-brivivia-telecare://remotefitting?type=CxxRemoteFitting&uri=" + Uri.EscapeDataString(JsonConvert.SerializeObject(Fields));
            _app.Activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)));
        }

        [Fact]
        public void AFittingLinkStartsItAsThePushDoes()
        {
            OpenTheFittingLink();

            // A signal this app does not know is passed over, and the session goes on to its end.
            var session = RunUntilConsented().SessionId;
            Signal(session, CloudProSignal.Undefined);
            Signal(session, CloudProSignal.EndFittingSession);
            AssertTheSessionIsOver();
        }

        [Fact]
        public void AFittingPushOutsideACallLeavesTheAudiologistAbleToCall()
        {
            _session.IsVideoCallInProcess = false;
            var aids = App.Locator.Resolve<PairedHis>();
            OpenTheFittingLink();
            // No session starts: the push is over once the aids were let go.
            AppStart.Pump(() => aids.LeftHi == null && !_session.IsFittingSessionInProcess);

            var ringing = CallTests.Ring("call-after-fitting", out var audiologist);
            ringing.DeclineCommand.Execute(null);
            AppStart.Pump(() => !AppStart.Pages().Any(page => page is CallForegroundPage));
        }

        [Fact]
        public void AnAidOutOfReachAtTheEndDoesNotKeepTheOtherInProgrammingMode()
        {
            OpenTheFittingLink();
            var session = RunUntilConsented().SessionId;
            _hub.Send("ConnectToHearingAidsReceived", "cxx", new ConnectToHearingAidsRequestDto { SessionId = session, MessageId = Guid.NewGuid(), ConnectionRetries = 2, ConnectionTimeout = 3000 });
            AppStart.Pump(() => Invoked("ConnectToHearingAidsAnswer") != null, 20);
            // The first aid goes out of reach: stopping its programming mode fails.
            var aids = Mvx.Resolve<IHearingAidDataStore>().ListOfConnectedDevices.Select(a => a.BleDevice).ToList();
            Assert.True(DeviceSide.LoseConnection(aids[0].Id));

            Signal(session, CloudProSignal.EndFittingSession);
            AssertTheSessionIsOver();

            var control = AppStart.Wait(Task.Run(async () => await (await aids[1].GetServiceAsync(TaltalinProgrammingService.TaltalinProgrammingServiceGuid))
                .GetCharacteristicAsync(TaltalinProgrammingServiceGatt7.ControlTransmitCharacteristicsUuid)));
            Assert.Equal(new byte[] { 0x02 }, control.Value);
        }

        [Fact]
        public void TheCallsEndEndsTheFittingSession()
        {
            CallTests.Accept(CallTests.Ring("call-fitting", out var audiologist));
            OpenTheFittingLink();
            RunUntilConsented();

            audiologist.Leave();

            AssertTheSessionIsOver();
        }
    }
}
