using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.PublicServices;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using FitAppBaseShared.CloudPro;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Hubs;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalneNix.Tests
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own Hub and patient id.
    /// </summary>
    public class CloudProgrammingTests
    {
        // The fitting cloud's hub as the test plays it: it records what the app invokes and sends the hub's calls.
        internal class Hub : IHubConnectionWrapperFactory, IHubConnectionWrapper, IHubProxy
        {
            /// <summary>
            /// One Subscription per event name, shared by every Subscribe call for that name. Send
            /// looks the name up with the indexer, so sending an event the app has not subscribed
            /// to throws KeyNotFoundException.
            /// </summary>
            private readonly Dictionary<string, Subscription> _subscriptions = new Dictionary<string, Subscription>();
            /// <summary>
            /// Starts as a no-op so that Start can raise it even when no handler is attached.
            /// </summary>
            private Action<StateChange> _stateChanged = s => { };
            /// <summary>
            /// Written by the app's calls and read by the test's polling, so every access locks the
            /// list itself.
            /// </summary>
            public readonly List<Tuple<string, object[]>> Invoked = new List<Tuple<string, object[]>>();
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
            public string Url, HubName;
            /// <summary>
            /// When true, the registration invoke is answered at once with AckRegister. The second
            /// test clears it and expects Connect to return false.
            /// </summary>
            public bool AcknowledgeRegistration = true;

            public IHubConnectionWrapper CreateHubConnectionWrapper(string url) { Url = url; return this; }
            public Task Start()
            {
                // Reports Connecting to Connected synchronously to every state handler, before the
                // returned task exists.
                _stateChanged(new StateChange(ConnectionState.Connecting, ConnectionState.Connected));
                return Task.CompletedTask;
            }
            public void Stop() { }
            public IHubProxy CreateHubProxy(string hubName) { HubName = hubName; return this; }
            public void AddHeader(string key, string value) { Headers[key] = value; }
            public void SubscribeToStateChanged(Action<StateChange> handler) { _stateChanged += handler; }
            public void UnsubscribeFromStateChanged(Action<StateChange> handler) { _stateChanged -= handler; }
            public void SubscribeToError(Action<Exception> handler) { }
            public void UnsubscribeFromError(Action<Exception> handler) { }
            public TimeSpan HubConnectionDeadlockErrorTimeout { get; set; }

            public JToken this[string name] { get { return null; } set { } }
            /// <summary>
            /// Default settings; Send uses it to turn each argument into a JToken.
            /// </summary>
            public JsonSerializer JsonSerializer { get; } = new JsonSerializer();
            public Subscription Subscribe(string eventName)
            {
                if (!_subscriptions.ContainsKey(eventName)) _subscriptions[eventName] = new Subscription();
                return _subscriptions[eventName];
            }
            public Task Invoke(string method, params object[] args)
            {
                lock (Invoked) Invoked.Add(Tuple.Create(method, args));
                // AckRegister is sent inside Invoke, on the caller's thread. The app must
                // therefore have subscribed to AckRegister before it invokes registration, or Send
                // throws.
                if (method == "RegisterClientWithNotification" && AcknowledgeRegistration) Send("AckRegister", "registered");
                return Task.CompletedTask;
            }
            /// <summary>
            /// Only the untyped Invoke is played; a path that needs a typed result fails with
            /// NotSupportedException.
            /// </summary>
            public Task<T> Invoke<T>(string method, params object[] args) { throw new NotSupportedException(); }
            public Task Invoke<T>(string method, Action<T> onProgress, params object[] args) { throw new NotSupportedException(); }
            public Task<TResult> Invoke<TResult, TProgress>(string method, Action<TProgress> onProgress, params object[] args) { throw new NotSupportedException(); }

            public void Send(string method, params object[] args)
            {
                // Calls the client library's non-public OnReceived on the subscription, with the
                // arguments as a JToken list. The app's Received handlers run as if the hub had
                // called them.
                var onReceived = typeof(Subscription).GetMethod("OnReceived", BindingFlags.Instance | BindingFlags.NonPublic);
                onReceived.Invoke(_subscriptions[method], new object[] { args.Select(a => JToken.FromObject(a, JsonSerializer)).ToList() });
            }

            /// <summary>
            /// Returns a copy taken under the lock, so callers can enumerate it while the app keeps
            /// adding calls.
            /// </summary>
            public List<Tuple<string, object[]>> Calls() { lock (Invoked) return Invoked.ToList(); }

            /// <summary>
            /// Polls up to 300 times, every 20 ms, which is about 6 s. Gives null if no matching
            /// answer arrives; the callers here use the result without a null check.
            /// </summary>
            public async Task<T> Answer<T>(string method, Guid messageId) where T : CloudBaseDto
            {
                for (var i = 0; i < 300; i++)
                {
                    lock (Invoked)
                    {
                        // Only each call's last argument is examined, so an answer is found only
                        // when its DTO is the final argument and its MessageId matches the
                        // request's.
                        var answer = Invoked.Where(c => c.Item1 == method).Select(c => c.Item2.Last()).OfType<T>().FirstOrDefault(d => d.MessageId == messageId);
                        if (answer != null) return answer;
                    }
                    await Task.Delay(20);
                }
                return null;
            }
        }

        private readonly Hub _hub = new Hub();
        private readonly Guid _patient = Guid.NewGuid();
        private CloudProgrammerService _programmer;

        // As RemoteFittingService does: build the programmer, hand it the push, connect with the consent dialog's answer.
        private async Task<bool> Connect(ConfirmationResult consent)
        {
            _programmer = new CloudProgrammerService();
            // Makes Mvx resolve the factory to this test's Hub. The first test checks that the URL
            // and hub name from the push reached it.
            Mvx.RegisterSingleton<IHubConnectionWrapperFactory>(_hub);
            // The push carries the endpoint, hub name, channel token and patient id that the first
            // test finds in Url, HubName, the ChannelToken header and the registration's second
            // argument.
            _programmer.PushReceived(new PushNotificatonContent
            {
                HcpConnexxId = Guid.NewGuid(), PatientAppId = _patient, ChannelToken = "token-1",
                SignalrEndpoint = "http://127.0.0.1:5090/signalr", SignalrHubName = "fittingHub"
            });
            // The consent callback ignores the HCP and the timeout and returns the fixed result.
            // The tests show that this result becomes the confirmation answer: Confirmed here,
            // Cancel in the last test. The returned bool is the setup's outcome.
            return await _programmer.SetupCloudConnectionAsync((hcp, timeout) => Task.FromResult(consent),
                () => Tuple.Create(AppOperatingSystem.Android, 28));
        }

        private async Task<Guid> ConfirmSession()
        {
            var session = Guid.NewGuid();
            var request = new ConfirmationRequestDto { SessionId = session, MessageId = Guid.NewGuid(), HcpName = "Dr. Ear", Timeout = 30 };
            // Arguments go to the app's handler in this order: a sender string, then the DTO.
            _hub.Send("ConfirmationRequestReceived", "cxx", request);
            var answer = await _hub.Answer<ConfirmationRequestAnswerDto>("ConfirmationRequestAnswer", request.MessageId);
            // Holds only because every caller of ConfirmSession connected with Confirmed consent.
            Assert.Equal(ConfirmationResult.Confirmed, answer.Result);
            return session;
        }

        [Fact]
        public async Task TheAppRegistersAtTheHubNamedInThePushAndAnswersAConfirmation()
        {
            Assert.True(await Connect(ConfirmationResult.Confirmed));

            Assert.Equal("http://127.0.0.1:5090/signalr", _hub.Url);
            Assert.Equal("fittingHub", _hub.HubName);
            Assert.Equal("token-1", _hub.Headers["ChannelToken"]);
            Assert.Equal(_patient, (Guid)_hub.Calls().First(c => c.Item1 == "RegisterClientWithNotification").Item2[1]);
            await ConfirmSession();
            Assert.Contains(_hub.Calls(), c => c.Item1 == "AckMessage");
        }

        [Fact]
        public async Task WithoutTheHubsAcknowledgementTheConnectionFails()
        {
            _hub.AcknowledgeRegistration = false;
            Assert.False(await Connect(ConfirmationResult.Confirmed));
        }

        [Fact]
        public async Task AnIicFrameReachesTheHearingAidAndItsAnswerGoesBackOnce()
        {
            Assert.True(await Connect(ConfirmationResult.Confirmed));
            var session = await ConfirmSession();
            var connect = new ConnectToHearingAidsRequestDto { SessionId = session, MessageId = Guid.NewGuid(), ConnectionRetries = 2, ConnectionTimeout = 2000 };
            _hub.Send("ConnectToHearingAidsReceived", "cxx", connect);
            var connected = await _hub.Answer<ConnectToHearingAidsRequestAnswerDto>("ConnectToHearingAidsAnswer", connect.MessageId);
            Assert.Equal(CloudProErrorCode.NoError, connected.ErrorCode);
            Assert.True(connected.LeftHiConnected && connected.RightHiConnected);

            var frame = new IICSendFrameRequestDto { SessionId = session, MessageId = Guid.NewGuid(), Side = Side.Left, RequestData = new byte[] { 0x10, 0x20 }, ExpectedAnswerLength = 2 };
            _hub.Send("IICSendFrameReceived", "cxx", frame);
            var answer = await _hub.Answer<IICSendFrameRequestAnswerDto>("IICSendFrameAnswer", frame.MessageId);
            Assert.Equal(CloudProErrorCode.NoError, answer.ErrorCode);
            Assert.Equal(2, answer.AnswerData.Length);

            // Resending the same frame with the same MessageId, then waiting 300 ms, checks that a
            // repeated message gets no second answer.
            _hub.Send("IICSendFrameReceived", "cxx", frame);
            await Task.Delay(300);
            Assert.Single(_hub.Calls(), c => c.Item1 == "IICSendFrameAnswer");
        }

        [Fact]
        public async Task RequestsOfAnotherVersionOrOutsideTheConfirmedSessionAreRefused()
        {
            // Setup still succeeds with Cancel consent; only the following confirmation is
            // answered Cancel.
            Assert.True(await Connect(ConfirmationResult.Cancel));
            var request = new ConfirmationRequestDto { SessionId = Guid.NewGuid(), MessageId = Guid.NewGuid(), HcpName = "Dr. Ear" };
            _hub.Send("ConfirmationRequestReceived", "cxx", request);
            Assert.Equal(ConfirmationResult.Cancel, (await _hub.Answer<ConfirmationRequestAnswerDto>("ConfirmationRequestAnswer", request.MessageId)).Result);

            // An RSSI request for the session that was refused, which must never be answered.
            var rssi = new RssiStrengthRequestDto { SessionId = request.SessionId, MessageId = Guid.NewGuid() };
            _hub.Send("GetRssiRequestReceived", "cxx", rssi);
            // Only its MessageId is used; the connect request sent with Version 2 reuses it and is
            // refused with DtoNotSupported.
            var newer = new PingMessageDto { Version = 2, MessageId = Guid.NewGuid() };
            _hub.Send("ConnectToHearingAidsReceived", "cxx", new ConnectToHearingAidsRequestDto { Version = 2, MessageId = newer.MessageId });

            var refused = await _hub.Answer<ConnectToHearingAidsRequestAnswerDto>("ConnectToHearingAidsAnswer", newer.MessageId);
            Assert.Equal(CloudProErrorCode.DtoNotSupported, refused.ErrorCode);
            // Checked after the refusal has arrived, which gives the earlier RSSI request time to
            // have been answered if it were going to be.
            Assert.DoesNotContain(_hub.Calls(), c => c.Item1 == "SendRssiRequestAnswer");
        }
    }
}
