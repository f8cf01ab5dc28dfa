/*
 * Runs one IceLink audio or video call on Android, using a WebSync client for signalling. A join
 * request connects the client, asks for microphone and camera permission, creates local and remote
 * media once the app is in the foreground, and joins a conference channel named after the session
 * id. When the remote peer arrives, the peer Connection is built; that event and the container
 * view supplied by the page together attach the media views and start local capture. Mute changes
 * and call state are published as small JSON messages on a metadata channel. Ending the call, by
 * the user or the remote side, runs on a background task that notifies, navigates back, leaves the
 * conference, stops media and clears the shared fields so a later join starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using FM.IceLink;
using FM.IceLink.Android;
using FM.IceLink.WebSync4;
using FM.WebSync;
using FM.WebSync.Subscribers;
using GalneNix.Enums;
using GalneNix.Services;
using GalneNix.VideoCall.Services;
using TeleCare.Hi.Models;
using TeleCare.Hi.Services;
using TeleCare.VideoCall;
using TeleCare.VideoCall.Enums;
using TeleCare.VideoCall.Models;
using TeleCare.VideoCall.Shared.Enums;
using Telecare.VideoCall.BusinessLayer;
using Xamarin.Forms;
using Connection = FM.IceLink.Connection;
using VideoStream = FM.IceLink.VideoStream;
using Log = FM.IceLink.Log;
using IHiCommunicationNotifier = GalneNix.Services.IHiCommunicationNotifier;
using HiCommunicationStatus = TeleCare.Models.HiCommunicationStatus;

// Since our VideoView will display the ContainerView, we nede access to the activity to obtain the layout.
// The app class itself is not accessible, so we need to hook up into the OnCreate.
// Luckily we don't need to know which activity is running, we just need the container resource id, 
// so we can get the parent layout from any activity that is running.
[assembly:
    MetaData("com.xamarin.forms.internal.APP_CONTAINER_RESOURCE_ID", Value = "@id/content_frame")]

namespace Telecare.VideoCall
{
    public class IcelinkVideoComponent : IVideoCallPlatformSpecifics, IVideoCallComponent
    {
        /// <summary>
        /// Request code sent with the permission request; OnPermissionResult only reads the grant
        /// results when the same code comes back.
        /// </summary>
        private const int REQUEST_ALL = 2;
        private Client _websyncClient;
        private Connection _connectionToPeer;
        private ConferenceArgs _joinConferenceArgs;
        private RemoteMedia _remoteMedia;
        private LocalCameraMedia _localMedia;
        /// <summary>
        /// Set when the remote peer's connection is built and cleared by LeaveConference;
        /// AdjustUiToJoinConferenceArgs runs JoinedTasks only while it is true.
        /// </summary>
        private bool _joined;
        /// <summary>
        /// Points at the most recently constructed instance; the static permission callback
        /// forwards Android's result to it.
        /// </summary>
        public static IVideoCallPlatformSpecifics _instance;
        private LayoutManager LayoutManager;
        private bool _audioMuted;
        private bool _videoMuted;
        private IUiThreadProviderService _uiThreadProviderService;
        private readonly IHiCommunicationNotifier _hiCommunicationNotifier;
        private DtlsCertificate _dtlsCertificate;
        private readonly ILifeCycleService _lifeCycleService;
        /// <summary>
        /// Kept current by the lifecycle event; JoinConference's background task spins on it before
        /// creating media.
        /// </summary>
        private bool _isForeground;

        public IcelinkVideoComponent(IUiThreadProviderService uiThreadProviderService,
            IHiCommunicationNotifier hiCommunicationNotifier, ILifeCycleService lifeCycleService)
        {
            _lifeCycleService = lifeCycleService;
            _instance = this;
            _hiCommunicationNotifier = hiCommunicationNotifier;
            // The license is set first, before any certificate or media object is created.
            License.SetKey(_licenseKey);

            _uiThreadProviderService = uiThreadProviderService;
            // Starts certificate generation in the background so it can finish before a peer
            // connection needs it.
            GenerateDtlsCertificateAsync();

            _hiCommunicationNotifier.RegisterForStatusChanged(OnHiCommunicationChanged);

            _lifeCycleService.OnLifeCycleEvent += OnLifefycleEvent;
            // Seeds the flag from the current state, because the lifecycle handler only reacts to
            // later events.
            _isForeground = _lifeCycleService.IsInForeground();
        }

        private void OnLifefycleEvent(object sender, LifeCycleEvent e)
        {
            // Any event other than Start or Resume counts as background, so a Pause or Stop makes
            // the next JoinConference wait.
            _isForeground = e == LifeCycleEvent.Start || e == LifeCycleEvent.Resume;
        }

        private void OnHiCommunicationChanged(object sender, HiCommunicationStatus e)
        {
            if (_localMedia == null || _remoteMedia == null)
            {
                return;
            }

            var type = e.Type;

            // While hearing-instrument communication is active, audio is muted both ways. Any
            // other status unmutes remote audio and restores the user's own microphone mute. The event is ignored
            // until both media objects exist.
            if (object.Equals(type, GalneNix.Enums.HiCommunicationType.Sending))
            {
                _localMedia.AudioMuted = true;
                _remoteMedia.AudioMuted = true;
            }
            else //inactive
            {
                _remoteMedia.AudioMuted = false;
                _localMedia.AudioMuted = AudioMuted;
            }
        }

        private void GenerateDtlsCertificateAsync()
        {
            if (_dtlsCertificate != null)
            {
                return;
            }

            // Fire-and-forget: the field is filled whenever generation finishes, and
            // OnRemoteClientJoined reads whatever it holds at that moment.
            Task.Run(() => _dtlsCertificate = DtlsCertificate.GenerateCertificate());
        }

        public void SetUpVideoSystem()
        {
        }

        public bool StartCall()
        {
            StartCallAndroid();
            return true;
        }

        private void StartCallAndroid()
        {
            // Runtime permission prompts exist from Android 6.0 (API 23, M) on; older versions
            // grant at install, so the conference is joined directly.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                RequestPermissions();
            }
            else
            {
                JoinConference();
            }
        }

        private void RequestPermissions()
        {
            // Audio-only calls ask for the microphone alone; when no join arguments are known yet,
            // both permissions are requested.
            var permissions = new[] {Manifest.Permission.RecordAudio}; //the least number of args

            if (_joinConferenceArgs == null || _joinConferenceArgs.IsVideoCall)
            {
                permissions = new[]
                {
                    Manifest.Permission.Camera,
                    Manifest.Permission.RecordAudio
                };
            }

            if (this.BackgroundCallActivityContext != null)
            {
                // The cast requires the background call context to be an Activity; otherwise the
                // Forms context is used, which must also be one.
                ActivityCompat.RequestPermissions((Activity) this.BackgroundCallActivityContext, permissions,
                    REQUEST_ALL);
            }
            else
            {
                ActivityCompat.RequestPermissions((Activity) Forms.Context, permissions, REQUEST_ALL);
            }
        }

        public static bool OnPermissionResultStatic(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Entry point for the activity's permission callback, which has no reference to the
            // component.
            return _instance.OnPermissionResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Called from the UI context
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="permissions"></param>
        /// <param name="grantResults"></param>
        public bool OnPermissionResult(int requestCode, string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            var havePermissionToSomeRecordAudio = false;
            var havePermissionToUseWebcam = false;


            //Check if the permissions we were requesting are included, and have been granted by the user.
            //even though we may not request video permissions when answering a video call
            //(because we may have dismissed this dialog in a previous session)
            //we should still check popup results
            if (requestCode == REQUEST_ALL) // requested
            {
                // Grants are matched to permissions by index, so arrays of different lengths are
                // ignored and both flags stay false.
                if ((permissions.Length == grantResults.Length))
                {
                    for (var i = 0; i < permissions.Length; i++)
                    {
                        if (permissions[i].Equals(Manifest.Permission.RecordAudio) &&
                            grantResults[i] == Permission.Granted)
                        {
                            havePermissionToSomeRecordAudio = true;
                        }

                        if (permissions[i].Equals(Manifest.Permission.Camera) &&
                            grantResults[i] == Permission.Granted)
                        {
                            havePermissionToUseWebcam = true;
                        }
                    }
                }
            }


            // An empty permissions array neither joins nor ends the call and returns true.
            // Otherwise the microphone grant alone decides: camera denied but audio granted still
            // joins.
            if ((permissions.Length > 0))
            {
                if (havePermissionToSomeRecordAudio)
                {
                    JoinConference();
                }
                else
                {
                    //there's little point in joining with a receive-only mode, because the other side 
                    //may have a bad network connection and flap periodically.
                    //we don't intend to create bidirectional connectivity after a bad network connection 
                    //kills our bidirectional connectivity 
                    //so in this case we'll return negative
                    EndCall(false);
                    return false;
                }
            }
            return true;
        }

        public bool EndCall(bool fromRemote)
        {
            ProcessEndCallByUser();
            return true;
        }


        public void MuteAudio()
        {
            // Assigns the field rather than the AudioMuted property, so no MediaMuteStateChanged
            // event is raised here.
            _audioMuted = true;
            SetLocalMediaAudioMutedState();
        }

        public void UnMuteAudio()
        {
            _audioMuted = false;
            SetLocalMediaAudioMutedState();
        }

        private void SetLocalMediaAudioMutedState()
        {
            if (_localMedia == null)
            {
                return;
            }

            // Mutes the outgoing audio track, then tells the peer; nothing happens before local
            // media exists.
            _localMedia.AudioTrack.Muted = AudioMuted;

            // bool.ToString gives "True"/"False", lowered here to JSON literals, e.g.
            // {"audioMuted": true}.
            SendDataToPeer("{\"audioMuted\": " + AudioMuted.ToString().ToLower() + "}");
        }

        public void ActivateVideo()
        {
            _videoMuted = false;
            SetLocalMediaVideoMutedState();
        }

        public void DeactivateVideo()
        {
            _videoMuted = true;
            SetLocalMediaVideoMutedState();
        }

        private void SetLocalMediaVideoMutedState()
        {
            if (_localMedia == null)
            {
                return;
            }

            // Also hides or shows the local preview, so the user sees the camera state on screen,
            // not only the peer.
            _localMedia.VideoMuted = VideoMuted;
            SendDataToPeer("{\"videoMuted\": " + VideoMuted.ToString().ToLower() + "}");

            if (VideoMuted)
            {
                HideLocalMedia();
            }
            else
            {
                ShowLocalMedia();
            }
        }

        private void HideLocalMedia()
        {
            var localView = GetLocalView();
            if (localView == null)
            {
                return;
            }

            localView.Visibility = ViewStates.Invisible;
        }

        private void ShowLocalMedia()
        {
            var localView = GetLocalView();
            if (localView == null)
            {
                return;
            }

            localView.Visibility = ViewStates.Visible;
        }

        private Android.Views.View GetLocalView()
        {
            if (_localMedia == null)
            {
                return null;
            }

            var localView = _localMedia.GetView();
            return localView;
        }

        /// <summary>
        /// When a client already exists, the connect step is skipped and the permission and join
        /// flow restarts with the new arguments.
        /// </summary>
        public async Task<JoinConferenceResult> JoinConferenceAsync(ConferenceArgs joinArgs)
        {
            _joinConferenceArgs = joinArgs;
            if (_websyncClient != null)
            {
                HandlePermissionsForCameraAndMicrophone();
                return new JoinConferenceResult();
            }

            // Domain name and key are applied only when given, leaving the client's defaults
            // otherwise.
            _websyncClient = new Client(joinArgs.WebsyncUrl);
            if (!String.IsNullOrEmpty(joinArgs.DomainName))
            {
                _websyncClient.DomainName = joinArgs.DomainName;
            }

            if (!string.IsNullOrEmpty(joinArgs.DomainKey))
            {
                _websyncClient.DomainKeyString = joinArgs.DomainKey;
            }

            var connectArgs = new ConnectArgs
            {
                OnSuccess = OnSuccessfullyConnectedToWebsyncServer,
                OnFailure = OnFailedToConnectToWebsyncServer
            };

            // The result is returned after connecting; the call continues through OnSuccess, not
            // through this return value.
            await _websyncClient.ConnectAsync(connectArgs);

            return new JoinConferenceResult();
        }

        private void OnSuccessfullyConnectedToWebsyncServer(ConnectSuccessArgs args)
        {
            HandlePermissionsForCameraAndMicrophone();
        }

        private void HandlePermissionsForCameraAndMicrophone()
        {
            // StartCall requests permissions on newer Android, and the result path then calls
            // JoinConference.
            StartCall();
        }

        private void JoinConference()
        {
            if (_joinConferenceArgs == null)
            {
                Log.Error("Tried to JoinConference without conference args");
                return;
            }

            var sessionId = _joinConferenceArgs.SessionId;

            // Media creation waits on a worker thread until the app is in the foreground, so the
            // caller is never blocked.
            Task.Run(() =>
                {
                    SpinWait.SpinUntil(() => _isForeground); //"StartVideo failed" source
                    
                    // An audio-only call creates local media with video disabled.
                    CreateLocalMedia(disableVideo: !_joinConferenceArgs.IsVideoCall);

                    CreateRemoteMedia();
                })
                .ContinueWith(task =>
                {
                    // If creating media threw, the conference is never joined and only an error is
                    // logged.
                    if (task.IsFaulted)
                    {
                        Log.Error($"Failed to create media: {task.Exception}");
                        return;
                    }

                    // The conference channel is "/" plus the session id, e.g. "/abc" for session
                    // id "abc"; LeaveConference leaves the same channel.
                    var joinArgs = new JoinConferenceArgs("/" + sessionId)
                    {
                        OnRemoteClient = OnRemoteClientJoined,
                        RequestTimeout = 60000,
                        OnSuccess = OnSuccessfullyJoinedConference,
                        OnFailure = OnFailedJoinedCoference
                    };

                    // Binds a "name" record with the serialized value "TCApp" to this client
                    // before joining.
                    _websyncClient.Bind(new BindArgs(new Record("name", FM.IceLink.JsonSerializer.SerializeString("TCApp"))));
                    _websyncClient.JoinConference(joinArgs);
                });
        }

        private void OnFailedJoinedCoference(JoinConferenceFailureArgs arg)
        {
            Log.Error($"OnFailedJoinedConference: {arg.ErrorMessage}");
        }

        private void OnSuccessfullyJoinedConference(JoinConferenceSuccessArgs p)
        {
            var users = p.Users.Length;
            // An empty user list means the peer is not present, so the call is ended as if by the
            // user.
            var didJoinEmptyConference = users == 0;
            if (didJoinEmptyConference)
            {                
                Telravio.Core.Logging.Log.Warning($"Leaving call, choined empty channel");
                ProcessEndCallByUser();
            }
        }

        private static void OnFailedToConnectToWebsyncServer(ConnectFailureArgs p)
        {
            var reason = p?.Exception.ToString() ?? "Unknown reason";
            Log.Error($"Failed to connect to websync server: {reason}");
        }

        /// <summary>
        /// Called by the conference for the remote peer; the returned Connection carries the
        /// streams and ICE servers to use with that peer.
        /// </summary>
        private Connection OnRemoteClientJoined(PeerClient client)
        {
            if (_joinConferenceArgs == null)
            {
                Log.Error("OnRemoteClientJoined cannot process because conference args are invalid");
                // Without join arguments an empty Connection is returned, and no state or UI
                // changes are made.
                return new Connection();
            }

            var audioStream = CreateAudioStream();
            var videoStream = CreateVideoStream();

            // Example: IsOnlyAudioStreamInAudioCall true and an audio call gives only the audio
            // stream; any other case, including every video call, offers both audio and video.
            _connectionToPeer = new Connection(IsOnlyAudioStreamInAudioCall && !_joinConferenceArgs.IsVideoCall ? new FM.IceLink.Stream[] {audioStream} : new FM.IceLink.Stream[] {audioStream, videoStream})
            {
                LocalDtlsCertificate = _dtlsCertificate
            };

            var earlyInitializedIceServers = new HashSet<IceServer>();

            foreach (var earlyInitializedIceServer in _joinConferenceArgs.IceServers)
            {
                IceServer iceServer;
                // Entries without a username get a server with no credentials; otherwise username
                // and password are passed together.
                if (String.IsNullOrEmpty(earlyInitializedIceServer.Username))
                {
                    iceServer = new IceServer(earlyInitializedIceServer.Url);
                }
                else
                {
                    iceServer = new IceServer(earlyInitializedIceServer.Url,
                        earlyInitializedIceServer.Username,
                        earlyInitializedIceServer.Password);
                }


                earlyInitializedIceServers.Add(iceServer);
            }

            _connectionToPeer.IceServers = earlyInitializedIceServers.ToArray();

            _connectionToPeer.OnStateChange += OnConnectionStateChange;

            // Marks the call as joined before adjusting the UI, so AdjustUiToJoinConferenceArgs
            // can run JoinedTasks if the container view is already set.
            _joined = true;
            GalneNix.App.Locator.Resolve<IVideoRemoteFittingComponent>().IsVideoCallInProcess = true;
            
            AdjustUiToJoinConferenceArgs();

            return _connectionToPeer;
        }

        private void OnConnectionStateChange(Connection p)
        {
            // States other than Connected, Failed and Closed are ignored.
            switch (p.State)
            {
                case ConnectionState.Connected:
                    OnNotifyConnectionStateChange(ConnectionStatus.Connected);
                    break;

                case ConnectionState.Failed:
                    GalneNix.App.Locator.Resolve<IVoIPCallService>().NotifyConnectionLost();
                    // A failure first reports the lost connection, then is handled like a close:
                    // the call ends as a remote end and listeners see Disconnected.
                    goto case ConnectionState.Closed;
                case ConnectionState.Closed:
                    ProcessEndCallRequestFromRemote();
                    OnNotifyConnectionStateChange(ConnectionStatus.Disconnected);
                    break;
            }
        }

        private void SendDataToPeer(string dataString)
        {
            // Without a client or session id there is no channel to publish to, so the message is
            // dropped.
            if (_websyncClient == null || _joinConferenceArgs == null)
            {
                return;
            }

            var dataChannel = GetMetadataChannelString();
            _websyncClient.PublishAsync(new PublishArgs(dataChannel, dataString));
        }

        private string GetMetadataChannelString()
        {
            if (_joinConferenceArgs == null)
            {
                return string.Empty;
            }

            // Example: session id "abc" gives "/manual-signalling/abc/metadata"; an empty string
            // is returned when no arguments are set.
            var sessionChannel = "/manual-signalling/" + _joinConferenceArgs.SessionId;
            var metadataChannel = sessionChannel + "/metadata";
            return metadataChannel;
        }

        private void OnNotifyConnectionStateChange(ConnectionStatus status)
        {
            ConnectionStatusChanged?.Invoke(this, new ClientJoinedArgs {ConnectionStatus = status});
        }

        private AudioStream CreateAudioStream()
        {
            // Both streams share the same local and remote media objects, so JoinConference must
            // have created them first.
            var stream = new AudioStream(_localMedia, _remoteMedia);

            return stream;
        }

        private VideoStream CreateVideoStream()
        {
            var stream = new VideoStream(_localMedia, _remoteMedia);
            return stream;
        }

        private RemoteMedia CreateRemoteMedia()
        {
            // Starts with remote audio muted regardless of the constructor arguments; JoinedTasks
            // unmutes it.
            _remoteMedia = new RemoteMedia(Forms.Context, AudioMuted, VideoMuted, null)
            {
                AudioMuted = true
            };

            return _remoteMedia;
        }

        private LocalMedia CreateLocalMedia(bool disableVideo)
        {
            // Created with the current microphone mute state, so a mute chosen before the call
            // carries over.
            _localMedia = new LocalCameraMedia(Forms.Context, AudioMuted, disableVideo, null);
            return _localMedia;
        }

        public void SetCurrentVideoContainerView(Context context, Android.Widget.RelativeLayout container)
        {
            // The page supplies its container here; this is the other trigger, besides the peer
            // joining, for attaching views.
            LayoutManager = new LayoutManager(container);
            AdjustUiToJoinConferenceArgs();
        }

        private void AdjustUiToJoinConferenceArgs()
        {
            if (_joinConferenceArgs == null)
            {
                return;
            }

            var isVideoCall = _joinConferenceArgs.IsVideoCall;
            // Setting the property raises MediaMuteStateChanged for the camera, muted for
            // audio-only calls.
            VideoMuted = !isVideoCall;
            IsVideoCall = isVideoCall;

            // If there is no layout yet, or views were already attached, views are not added
            // again; only a joined call with a layout runs JoinedTasks. Otherwise views are
            // attached, then JoinedTasks runs if joined.
            if (LayoutManager == null || LayoutManager.GetLocalView() != null)
            {
                if (_joined && LayoutManager != null)
                {
                    JoinedTasks();
                }

                return;
            }

            if (_localMedia != null)
            {
                var localView = _localMedia.GetView();
                if (localView != null)
                {
                    LayoutManager.SetLocalView(localView);
                }
            }

            if (_remoteMedia != null)
            {
                var remoteView = _remoteMedia.View;
                if (remoteView != null)
                {
                    // The remote view is keyed by the remote media's id, and RemoveRemoteViews
                    // later removes all of them.
                    LayoutManager.AddRemoteView(_remoteMedia.Id, remoteView);

                    var remoteViewVisibility = VideoMuted ? ViewStates.Invisible : ViewStates.Visible;
                    // Visibility is set on the UI thread because this method can run from a
                    // signalling callback.
                    _uiThreadProviderService.ExecuteOnUiThread(async () =>
                    {
                        remoteView.Visibility = remoteViewVisibility;
                    });
                }
            }

            if (_joined)
            {
                JoinedTasks();
            }
        }

        private void JoinedTasks()
        {
            // Announces the join to the peer, starts local capture and unmutes remote audio; it
            // needs local and remote media to exist.
            SendJoinCallStateInDataChannel();
            StartLocalMedia();
            _remoteMedia.AudioMuted = false;
        }
        
        private void SendJoinCallStateInDataChannel()
        {
            var callStateString = CallState.Join.ToString().ToLower();
            SendDataToPeer("{ \"callState\": \"" + callStateString + "\"}");
        }

        public void StartLocalMedia()
        {
            _localMedia.Start();
        }

        private void StopLocalMedia()
        {
            if (_localMedia == null)
            {
                return;
            }

            // The layout is torn down only after Stop completes, while the field is cleared at
            // once so no other caller uses the stopping media.
            _localMedia.Stop()
                .Then(obj =>
                {
                    if (LayoutManager == null)
                    {
                        return;
                    }

                    LayoutManager.RemoveRemoteViews();
                    LayoutManager.UnsetLocalView();
                    LayoutManager = null;
                });
            _localMedia = null;
        }

        private void ProcessEndCallRequestFromRemote()
        {
            // Runs off the calling thread. Local media stops before leaving, and no leave message
            // is sent, because the peer has already gone.
            Task.Run(() =>
            {
                RaiseCallEndEvent();
                NavigateFromCallPage();
                StopLocalMedia();
                LeaveConference();
                CleanupResources();
            });
        }

        private void RaiseCallEndEvent()
        {
            var callService = GalneNix.App.Locator.Resolve<IVoIPCallService>();
            GalneNix.App.Locator.Resolve<IVideoRemoteFittingComponent>().IsVideoCallInProcess = false;
            // A fitting runs only during the call: the call's end ends a running fitting session too.
            GalneNix.App.Locator.Resolve<IVideoRemoteFittingComponent>().RemoteFittingEnded();
            callService.NotifyCallEnded();
        }

        private void CleanupResources()
        {
            if (_connectionToPeer == null)
            {
                return;
            }

            // Unsubscribing before Close keeps the resulting Closed state from starting another
            // remote-end sequence.
            _connectionToPeer.OnStateChange -= OnConnectionStateChange;
            _connectionToPeer.Close();

            _remoteMedia = null;
            _connectionToPeer = null;
        }

        public void ProcessEndCallByUser()
        {
            Task.Run(() =>
            {
                // The user ends the call: the Closed state that leaving and closing give the connection must not end
                // it a second time as a remote end.
                if (_connectionToPeer != null)
                {
                    _connectionToPeer.OnStateChange -= OnConnectionStateChange;
                }

                // The leave message must go before LeaveConference, which clears the client and
                // arguments that SendDataToPeer needs.
                var callStateString = CallState.Leave.ToString().ToLower();
                SendDataToPeer("{ \"callState\": \"" + callStateString + "\"}");
                RaiseCallEndEvent();
                NavigateFromCallPage();
                LeaveConference();
                StopLocalMedia();
                CleanupResources();
            });
        }

        private void NavigateFromCallPage()
        {
            // Waits half a second on the UI thread, then goes back the same way the call page was
            // reached: modal pages are popped modally, others normally.
            _uiThreadProviderService.ExecuteOnUiThread(async () =>
            {
                await Task.Delay(500);
                var navigationService = GalneNix.App.Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();
                var navigationMode = navigationService.GetNavigationModeUsedToNavigateToCurrentViewModel();

                // If the recorded navigation mode casts to false, nothing is popped and only an
                // error is logged.
                if (!(bool) navigationMode)
                {
                    Log.Error("Did not navigate properly to video component");
                    return;
                }

                var navigationMode2 = navigationMode.Object;

                if (object.Equals(navigationMode2, NavigationMode.Modal))
                {
                    await navigationService.BackModal();
                }
                else
                {
                    await navigationService.BackAsync();
                }
            });
        }

        public void LeaveConference()
        {
            if (_joinConferenceArgs != null && _websyncClient != null)
            {
                var sessionId = _joinConferenceArgs.SessionId;
                // Leaves both the conference channel and the metadata channel; their results are
                // only passed to empty callbacks.
                var leaveArgs = new LeaveConferenceArgs("/" + sessionId)
                {
                    OnSuccess = OnSuccessfullyLeftConference,
                    OnFailure = FailureWhileLeavingConference
                };

                _websyncClient.LeaveConference(leaveArgs);

                var dataChannelString = GetMetadataChannelString();
                var leaveMetadataArgs = new LeaveConferenceArgs(dataChannelString)
                {
                    OnSuccess =  OnSuccessfullyLeftMetaDataChannel,
                    OnFailure =  OnFailedToLeaveMetaDataChannel
                };

                _websyncClient.LeaveConference(leaveMetadataArgs);
            }

            // Clears arguments, join flag and client even when leaving was skipped, so
            // JoinConferenceAsync creates and connects a new client next time.
            _joinConferenceArgs = null;
            _joined = false;

            if (_websyncClient != null)
            {
                _websyncClient.Disconnect();
            }

            _websyncClient = null;
        }

        private void OnFailedToLeaveMetaDataChannel(LeaveConferenceFailureArgs p)
        {
        }

        private void OnSuccessfullyLeftMetaDataChannel(LeaveConferenceSuccessArgs p)
        {
        }

        private void OnSuccessfullyLeftConference(LeaveConferenceSuccessArgs p)
        {
            
        }

        private void FailureWhileLeavingConference(LeaveConferenceFailureArgs p)
        {
            
        }

        /// <summary>
        /// Raises MediaMuteStateChanged for the camera; subscribers learn of every VideoMuted
        /// property change.
        /// </summary>
        private void OnVideoMutedStateChanged(bool muted)
        {
            if (MediaMuteStateChanged == null)
            {
                return;
            }
            
            MediaMuteStateChanged(this, new MediaMuteStateChangedArgs()
            {
                Media = MediaType.Camera,
                Muted = muted
            });
        }

        /// <summary>
        /// Raises MediaMuteStateChanged for the microphone, used by the AudioMuted property setter.
        /// </summary>
        private void OnAudioMutedStateChanged(bool muted)
        {
            if (MediaMuteStateChanged == null)
            {
                return;
            }
            
            MediaMuteStateChanged(this, new MediaMuteStateChangedArgs()
            {
                Media = MediaType.Microphone,
                Muted = muted
            });
        }

        public event EventHandler<ClientJoinedArgs> ConnectionStatusChanged;
        public event EventHandler<MediaMuteStateChangedArgs> MediaMuteStateChanged;

        public object VideoView { get; set; }
        public string SessionId { get; set; }
        /// <summary>
        /// Field initializers run before the constructor body, so this value is set when
        /// License.SetKey reads it.
        /// </summary>
        private string _licenseKey = @"YOUR_ICELINK_LICENSE_KEY";

        public bool AudioMuted
        {
            get { return _audioMuted; }
            // The private setter raises the microphone mute event; MuteAudio and UnMuteAudio write
            // the field directly instead.
            private set
            {
                _audioMuted = value;
                OnAudioMutedStateChanged(_audioMuted);
            }
        }

        public bool VideoMuted
        {
            get { return _videoMuted; }
            private set
            {
                _videoMuted = value;
                OnVideoMutedStateChanged(_videoMuted);
            }
        }

        public bool IsVideoCall { get; private set; }
        /// <summary>
        /// Set from outside; only affects audio calls, limiting the peer connection to an audio
        /// stream.
        /// </summary>
        public bool IsOnlyAudioStreamInAudioCall { get; set; }
        /// <summary>
        /// When set, permission requests use it, so it must be an Activity; otherwise the Forms
        /// context is used.
        /// </summary>
        public object BackgroundCallActivityContext { get; set; }
    }
}
