/*
 * Shows a full-screen incoming-call screen that can appear over the lock screen, rings and
 * vibrates, and lets the user accept or decline a VoIP call. OnCreate resolves the ringtone,
 * vibration, call, video and tracking services from the Autofac container. It fills in the call
 * type, caller name and caller picture from the current call model, then joins the conference
 * while the phone is still ringing. Accepting, declining and the acceptance timeout all stop the
 * ringing through StopRingtoneAndVibration, which also records how long the user took, and all
 * finish the activity. Accept and decline then report that time and the outcome through
 * TrackCallAcceptedRejected, while a small BackgroundExecutionService queues actions on the task
 * pool.
 */
using System;
using System.Diagnostics;
using System.Net;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Telravio.Core.Logging;
using Telravio.Mobile.Audio.Services;
using Autofac;
using GalneNix.Builder;
using GalneNix.Droid;
using GalneNix.Models.Push;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Services.Interfaces;
using GalneNix.VideoCall.Services;
using GalneNix.ViewModels;
using Telecare.VideoCall;
using Uri = Android.Net.Uri;
using IPlatformRingtoneService = Telravio.Mobile.Audio.Services.IPlatformRingtoneService;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;

namespace GalneNix.Droid
{
    [Activity(Theme = "@android:style/Theme.Holo.NoActionBar.Fullscreen", Label = "IncomingCallActivity")]
    public class IncomingCallActivity : Android.App.Activity
    {
        private IPlatformRingtoneService _ringtoneService;
        private IPlatformVibrationService _vibrationService;
        private IVideoCallComponent _videoCallComponent;
        private IVoIPCallService _voipCallService;
        private IUserTrackingAndFilteringService _userTrackingAndFilteringService;
        private TextView callTypeTextView;
        private TextView callTypeCallerName;
        private ImageView hcpImageView;
        private ImageView acceptImageView;
        private ImageView declineImageView;
        private TextView _textCallAccept;
        private TextView _textCallDecline;
        /// <summary>
        /// Started at the end of OnCreate; StopRingtoneAndVibration reads it into _elapsedSeconds,
        /// which TrackCallAcceptedRejected then reports.
        /// </summary>
        private Stopwatch _stopwatch;
        private int _elapsedSeconds;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Any failure during setup is logged and swallowed, leaving the activity open with
            // whatever was set up before the error.
            try
            {
                base.OnCreate(savedInstanceState);

                SetContentView(Resource.Layout.activity_incoming_call);

                // Lets the screen turn on, show above and dismiss the keyguard, and stay on while
                // the call rings.
                Window.AddFlags(WindowManagerFlags.TurnScreenOn | WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.DismissKeyguard | WindowManagerFlags.KeepScreenOn);

                _vibrationService = AppContainer.Container.Resolve<IPlatformVibrationService>();
                _vibrationService.StartVibration();

                _ringtoneService = AppContainer.Container.Resolve<IPlatformRingtoneService>();
                _ringtoneService.PlayRingtone(string.Empty, string.Empty);

                _voipCallService = AppContainer.Container.Resolve<IVoIPCallService>();

                _videoCallComponent = AppContainer.Container.Resolve<IVideoCallComponent>();
                // Hands this activity to the video component while the call rings; OnDestroy
                // clears it again.
                _videoCallComponent.BackgroundCallActivityContext = this;

                _userTrackingAndFilteringService = AppContainer.Container.Resolve<IUserTrackingAndFilteringService>();

                callTypeTextView = FindViewById<TextView>(Resource.Id.callTypeTextView);
                callTypeCallerName = FindViewById<TextView>(Resource.Id.callTypeCallerName);

                hcpImageView = FindViewById<ImageView>(Resource.Id.hcpImageView);

                acceptImageView = FindViewById<ImageView>(Resource.Id.acceptImageView);
                declineImageView = FindViewById<ImageView>(Resource.Id.declineImageView);
                _textCallAccept = FindViewById<TextView>(Resource.Id.text_CallAccept);
                _textCallDecline = FindViewById<TextView>(Resource.Id.text_CallDecline);

                // The accept and decline captions are set only when the layout provides those text
                // views.
                if (_textCallAccept != null) {
                    _textCallAccept.Text = GalneNix.Resources.AppResources.TitleAccept;
                }

                if (_textCallDecline != null) {
                    _textCallDecline.Text = GalneNix.Resources.AppResources.TitleDecline;
                }

                IVoIPCallService sortVoIpService = AppContainer.Container.Resolve<IVoIPCallService>();

                // If the call is neither video nor audio, the layout's own text stays.
                if (sortVoIpService.IsVideoCall())
                {
                    callTypeTextView.Text = AppResources.VideoCallPushMessage;
                }
                else if (sortVoIpService.IsAudioCall())
                {
                    callTypeTextView.Text = AppResources.CallPushMessage;
                }

                IPackagePlatformService packagePlatformService = AppContainer.Container.Resolve<IPackagePlatformService>();

                var maybeVoipModel = sortVoIpService.GetVoIPModel();

                // The app name is the fallback caller name and is overwritten below only when a
                // valid call model exists.
                callTypeCallerName.Text = packagePlatformService.AppName;

                if (maybeVoipModel.IsValid)
                {
                    VoIP sortVoIpModel = maybeVoipModel.Object;

                    callTypeCallerName.Text = sortVoIpModel.FirstName + " " + sortVoIpModel.LastName;

                    if (!string.IsNullOrEmpty(sortVoIpModel.ImageUrl))
                    {
                        try
                        {
                            // The download runs off the UI thread and the image is set once it
                            // arrives, so a slow image does not delay the ringing screen.
                            System.Threading.Tasks.Task.Run(() =>
                            {
                                try
                                {
                                    var bitmap = GetImageBitmap(sortVoIpModel.ImageUrl);
                                    RunOnUiThread(() => hcpImageView.SetImageBitmap(bitmap));
                                }
                                catch (Exception ex)
                                {
                                    Log.Exception(ex);
                                }
                            });
                        }
                        catch (Exception e)
                        {
                            Log.Exception(e);
                        }
                    }
                }

                acceptImageView.Click += (sender, e) =>
                {

                    // Stopping first stores the elapsed answer time, which the tracking call right
                    // after reads.
                    this.StopRingtoneAndVibration();
                    TrackCallAcceptedRejected(true);

                    var locator = App.Locator;

                    var iceLinkVideoCallViewModel = locator.CreateInstance<IceLinkVideoCallViewModel>();
                    var navigationService = locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();

                    // Accepting hands the call to the video call view model through the navigation
                    // service before this screen closes.
                    navigationService.Navigate(iceLinkVideoCallViewModel);
                    Finish();
                };

                declineImageView.Click += (sender, e) =>
                {
                    // Ends the call on the video component before the ringing stops and the
                    // decline is reported.
                    _videoCallComponent.ProcessEndCallByUser();
                    this.StopRingtoneAndVibration();
                    TrackCallAcceptedRejected(false);
                    Finish();
                };

                Handler handler = new Handler(Looper.MainLooper);
                // The delay is VideoCallAcceptanceTimeOutDuration seconds, multiplied by 1000
                // because PostDelayed takes milliseconds.
                handler.PostDelayed(() =>
                {
                    handler.Dispose();
                    handler = null;

                    // Once accept or decline has called Finish, IsFinishing is true, so a late
                    // timeout does not end a call the user already handled. It still stops the
                    // ringing and finishes.
                    if (!IsFinishing && !IsDestroyed)
                    {
                        _videoCallComponent.ProcessEndCallByUser();
                    }

                    this.StopRingtoneAndVibration();

                    this.Finish();

                }, Constants.VideoCallAcceptanceTimeOutDuration * 1000);

                // The conference is joined before the user answers, while the screen is still
                // ringing.
                this.InitVoipCall();

                _stopwatch = Stopwatch.StartNew();
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
        }

        private void InitVoipCall()
        {
            var maybeVideoCallModel = _voipCallService.GetVoIPModel();

            // Returns without joining when no call model is available.
            if (!maybeVideoCallModel)
            {
                return;
            }

            var model = maybeVideoCallModel.Object;

            // The conference arguments are copied from the call model, with the ICE servers passed
            // as an array.
            _videoCallComponent.JoinConferenceAsync(new ConferenceArgs
            {
                SessionId = model.SessionId,
                WebsyncUrl = model.WebsyncUrl,
                DomainKey = model.DomainKey,
                DomainName = model.DomainName,
                IceServers = model.IceServers.ToArray(),
                IsVideoCall = model.IsVideoCall()
            });
        }

        override public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // The permission result is handed to the video component, and a false answer stops the
            // ringing and closes the screen.
            bool isCorrectData = IcelinkVideoComponent.OnPermissionResultStatic(requestCode, permissions, grantResults);

            if (!isCorrectData)
            {
                this.StopRingtoneAndVibration();
                this.Finish();
            }
        }

        /// <summary>
        /// Leaving out the base call makes the back button do nothing, so the screen closes only
        /// through accept, decline, the timeout or a failed permission result.
        /// </summary>
        public override void OnBackPressed()
        {
            //Do not allow back
        }

        private void StopRingtoneAndVibration()
        {
            // Each step runs only if the one before it did not throw, and a failure is logged.
            try
            {
                _vibrationService.StopVibration();
                _ringtoneService.StopRingtone();
                // Stores Elapsed.Seconds, the seconds part of the elapsed TimeSpan, before the
                // watch is stopped.
                _elapsedSeconds = _stopwatch.Elapsed.Seconds;
                _stopwatch.Stop();
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Drops the reference given in OnCreate so the video component no longer holds this
            // destroyed activity.
            _videoCallComponent.BackgroundCallActivityContext = null;
        }

        /// <summary>
        /// Downloads synchronously with WebClient, so it is called only from the background task in
        /// OnCreate. It returns null for an empty download, and otherwise whatever BitmapFactory
        /// decodes.
        /// </summary>
        private Bitmap GetImageBitmap(string url)
        {
            Bitmap imageBitmap = null;
            using (var webClient = new WebClient())
            {
                byte[] imageBytes = webClient.DownloadData(url);
                if (imageBytes != null && imageBytes.Length > 0)
                {
                    imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                }
            }
            return imageBitmap;
        }

        private void TrackCallAcceptedRejected(bool isCallAccepted)
        {
            // Nothing is tracked when no valid call model is present.
            var maybeVideoCallModel = _voipCallService.GetVoIPModel();
            if (!maybeVideoCallModel.IsValid)
            {
                return;
            }

            var videoCallModel = maybeVideoCallModel.Object;

            // Example: an accepted video call answered after 7 seconds is reported with "yes",
            // "Video", "7" and the current local time as HH:mm:ss under the start-time key.
            var contextData = new TrackableActionContextDataBuilder().WithDataSet(TrackableVideoCall.CallId, videoCallModel.SessionId)
                                                                     .WithDataSet(TrackableVideoCall.CallAcceptedDeclined, isCallAccepted ? "yes" : "no")
                                                                     .WithDataSet(TrackableVideoCall.CallStartLocalTime, DateTime.Now.ToString("HH:mm:ss"))
                                                                     .WithDataSet(TrackableVideoCall.CallType, videoCallModel.CallType == GalneNix.Enums.VoipCallType.VIDEO ? "Video" : "Audio")
                                                                     .WithDataSet(TrackableVideoCall.TimeToAcceptDeclineCall, _elapsedSeconds.ToString())
                                                                     .Build();

            var trackableAction = new TrackableActionBuilder().WithId(TrackableVideoCall.CallRecieved)
                                                              .WithContextData(contextData)
                                                              .Build();

            _userTrackingAndFilteringService.Track(trackableAction);
        }
    }

    /// <summary>
    /// Runs a given action on the task pool without waiting for it.
    /// </summary>
    public class BackgroundExecutionService : IBackgroundExecutionService
    {
        public void DoBackgroundTask(Action toBeExecuted)
        {
            try
            {
                // Only failures in starting the task reach this catch; an exception thrown by the
                // action itself is held in the task, which is not kept.
                System.Threading.Tasks.Task.Factory.StartNew(toBeExecuted);
            }
            catch (Exception exc)
            {
                Log.Exception(exc);
            }
        }
    }
}
