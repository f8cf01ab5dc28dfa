/*
 * Drives an incoming-call screen. Construction wires accept and decline commands, fills fitter
 * name, image and call text from the VoIP model, starts ringtone and vibration, and arms a
 * one-shot timeout. Accept, decline, a remote call end and the timeout all go through Close, which
 * stops ringing and drops the call-ended subscription. Accept and decline also cancel the timeout
 * and record a tracking event. Accepting leaves the modal and navigates to the video call view.
 * Declining or timing out reports the end to the video call component, and navigating to the page
 * joins the conference with the model's session data.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Mobile.Audio.Services;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models.UserTacking;
using GalneNix.Services;
using GalneNix.VideoCall.Services;
using GalneNix.Resources;
using Telecare.VideoCall;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
	public class CallForegroundViewModel : ViewWithTitleViewModel, INavigateable
	{
		public string FitterName
		{
			get { return _fitterName; }
			set { SetValue(ref _fitterName, value); }
		}

		public string CallInfoStr
		{
			get { return _callInfoStr; }
			set { SetValue(ref _callInfoStr, value); }
		}

		public string FitterImageUri
		{
			get { return _fitterImageUri; }
			set { SetValue(ref _fitterImageUri, value); }
		}

		public string BackgroundImageSource
		{
			get { return _backgroundImageSource; }
			set { SetValue(ref _backgroundImageSource, value); }
		}

		public Color BackgroundColor
		{
			get { return _backgroundColor; }
			set { SetValue(ref _backgroundColor, value); }
		}

		public double BackgroundOpacity
		{
			get { return _backgroundOpacity; }
			set { SetValue(ref _backgroundOpacity, value); }
		}

		public ICommand AcceptCommand
		{
			get { return _acceptCommand; }
			set { SetValue(ref _acceptCommand, value); }
		}

		public string AcceptTitle
		{
			get { return _acceptTitle; }
			set { SetValue(ref _acceptTitle, value); }
		}

		public ICommand DeclineCommand
		{
			get { return _declineCommand; }
			set { SetValue(ref _declineCommand, value); }
		}

		public string DeclineTitle
		{
			get { return _declineTitle; }
			set { SetValue(ref _declineTitle, value); }
		}

		#region private fields

		// paths to the ringtone are defined in each platform separately
		private const string ringtoneFileName = "ringtone.wav";
		private const string ringtoneFileType = "wav";

		/// <summary>
		/// Token source for the pending timeout; StoptimeoutTimer replaces it and cancels the old
		/// one.
		/// </summary>
		private CancellationTokenSource _timerCancelation;
		/// <summary>
		/// Measures how long the call rang; _elapsedSeconds holds the value taken when ringing
		/// stops and is reported by the tracking event.
		/// </summary>
		private Stopwatch _stopWatch;
		private int _elapsedSeconds;

		private string _fitterName;
		private bool isRinging;
		private string _callInfoStr;
		private string _fitterImageUri;
		private string _backgroundImageSource;
		private Color _backgroundColor;
		private double _backgroundOpacity;

		private ICommand _acceptCommand;
		private string _acceptTitle;

		private ICommand _declineCommand;
		private string _declineTitle;

		private readonly IEmployeeService _employeeService;
		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
		private readonly ICommandFactoryService _commandFactoryService;
		private readonly IVoIPCallService _voipCallService;
		private readonly IPlatformRingtoneService _ringtoneService;
		private readonly IPlatformVibrationService _vibrationService;
		private readonly IVideoCallComponent _videoCallComponent;
		private readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;

		#endregion private fields

		#region constructor

		public CallForegroundViewModel(INavigationService<PropertyChangedHandlerBase> navigationService,
			ICommandFactoryService commandFactoryService,
			IEmployeeService employeeService,
			IVoIPCallService voipCallService,
			IPlatformVibrationService vibrationService,
			IPlatformRingtoneService ringtoneService,
			IVideoCallComponent videoCallComponent,
			IUserTrackingAndFilteringService userTrackingAndFilteringService)
		{
			_navigationService = navigationService;
			_commandFactoryService = commandFactoryService;
			_employeeService = employeeService;
			_voipCallService = voipCallService;
			_ringtoneService = ringtoneService;
			_vibrationService = vibrationService;
			_videoCallComponent = videoCallComponent;

			_userTrackingAndFilteringService = userTrackingAndFilteringService;

			BackgroundImageSource = "call_background.png";
			BackgroundColor = Color.Transparent;
			BackgroundOpacity = 0.5;

			// Must exist before StarTimeoutTimer, which captures it.
			_timerCancelation = new CancellationTokenSource();

			// StarTimeoutTimer creates _stopWatch, which StopVibrationAndRingtone reads, so it
			// runs in the constructor before any path that calls Close can occur.
			InitAcceptCommand();
			InitDeclineCommand();
			InitFitterInfo();
			InitCallInfo();

			StarTimeoutTimer();
			RegisterVoIPCallEndEvent();
		}

		#endregion constructor


		#region private methods

		private void RegisterVoIPCallEndEvent()
		{
			// Unsubscribing first keeps exactly one subscription.
			UnRegisterVoIPCallEndEvent();
			_voipCallService.OnCallEnded += VoipCallEnded;
		}

		private void UnRegisterVoIPCallEndEvent()
		{
			_voipCallService.OnCallEnded -= VoipCallEnded;
		}

		private void VoipCallEnded(object sender, EventArgs arg)
		{
			StoptimeoutTimer();
			Close();
		}

		private void StarTimeoutTimer()
		{
			_stopWatch = Stopwatch.StartNew();
			
			// The timer callback checks the source captured here. StoptimeoutTimer swaps the
			// field, then cancels this captured source, so a stopped timer's callback sees
			// cancellation and does nothing.
			var cts = _timerCancelation;
			// Returning false from the callback makes Device.StartTimer fire only once.
			Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(Constants.VideoCallAcceptanceTimeOutDuration), () =>
			{
				if (cts.IsCancellationRequested)
				{
					return false;
				}

				// A timeout ends the call as if by the user and stops ringing, but records no
				// tracking event.
				_videoCallComponent.ProcessEndCallByUser();
				Close();
				return false;
			});
		}

		private void StoptimeoutTimer()
		{
			// Atomically installs a fresh source and cancels the previous one. A second call only
			// cancels a source no timer uses.
			Interlocked.Exchange(ref _timerCancelation, new CancellationTokenSource()).Cancel();
		}

		private void InitCallInfo()
		{
			// Reset before appending; call types other than VIDEO and AUDIO leave it empty. An
			// invalid model returns before the ringtone and vibration start.
			CallInfoStr = "";
			var voip = _voipCallService.GetVoIPModel();

			if (!voip.IsValid)
			{
				Log.Error("Could not find Voip model");
				return;
			}

			switch (voip.Object.CallType)
			{
				case VoipCallType.VIDEO:
					CallInfoStr += AppResources.VideoCallPushMessage;
					break;
				case VoipCallType.AUDIO:
					CallInfoStr += AppResources.CallPushMessage;
					break;
			}

			_ringtoneService.PlayRingtone(ringtoneFileName, ringtoneFileType);
			_vibrationService.StartVibration();
			isRinging = true;
		}

		private void InitFitterInfo()
		{
			var voip = _voipCallService.GetVoIPModel();
			if (!voip.IsValid)
			{
				Log.Error("Could not find Voip model");
				return;
			}

			var model = voip.Object;
			// Example: FirstName "A" and LastName "B" give "A B".
			var fitterName = model.FirstName + " " + model.LastName;
			FitterName = fitterName;
			FitterImageUri = model.ImageUrl;
		}

		private void StopVibrationAndRingtone()
		{
			_ringtoneService.StopRingtone();
			_vibrationService.StopVibration();
			// Elapsed.Seconds is taken before stopping and later reported as the time to accept or
			// decline.
			_elapsedSeconds = _stopWatch.Elapsed.Seconds;
			_stopWatch.Stop();
			isRinging = false;
		}

		private void InitAcceptCommand()
		{
			// Tracking runs after Close so that _elapsedSeconds is already set; the modal is
			// popped before the video call view model is pushed.
			Action acceptCommandRaw = () =>
			{
				StoptimeoutTimer();
				Close();
				TrackCallAcceptedRejected(true);
				_navigationService.BackModal();
				var vm = BaseViewModel.CreateViewModel<IceLinkVideoCallViewModel>();
				_navigationService.Navigate(vm);
			};

			AcceptCommand = _commandFactoryService.Create(acceptCommandRaw);
			AcceptTitle = AppResources.TitleAccept;
		}

		private void InitDeclineCommand()
		{
			// Like accept, but instead of navigating it tells the video call component that the
			// user ended the call.
			Action declineCommandRaw = () =>
			{
				StoptimeoutTimer();
				Close();
				TrackCallAcceptedRejected(false);
				_videoCallComponent.ProcessEndCallByUser();
			};

			DeclineCommand = _commandFactoryService.Create(declineCommandRaw);
			DeclineTitle = AppResources.TitleDecline;
		}

		/// <summary>
		/// Shared end-of-ringing step used by accept, decline, timeout and the remote call-ended
		/// event.
		/// </summary>
		private void Close()
		{
			StopVibrationAndRingtone();
			UnRegisterVoIPCallEndEvent();
		}

		#endregion private methods


		#region INavigateable 


		public void NavigatedTo(BaseNavigationArgs arg)
		{
			InitVoipCall();
		}

		private void InitVoipCall()
		{
			var voip = _voipCallService.GetVoIPModel();
			// Without a usable VoIP model the conference is not joined.
			if (!voip)
			{
				return;
			}

			var model = voip.Object;
			_videoCallComponent.JoinConferenceAsync(
				new ConferenceArgs
				{
					SessionId = model.SessionId,
					WebsyncUrl = model.WebsyncUrl,
					DomainKey = model.DomainKey,
					DomainName = model.DomainName,
					IceServers = model.IceServers.ToArray(),
					IsVideoCall = model.IsVideoCall()
				});
		}

		public void NavigateFrom(BaseNavigationArgs arg)
		{
		}

		#endregion INavigateable

		private void TrackCallAcceptedRejected(bool isCallAccepted)
		{
			// Nothing is tracked when no valid call model is present.
			var maybeModel = _voipCallService.GetVoIPModel();
			if (!maybeModel.IsValid)
			{
				return;
			}

			var model = maybeModel.Object;
			// Captures local wall-clock time at tracking as HH:mm:ss; any call type other than
			// VIDEO is reported as "Audio".
			var trackCallAcceptanceData = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackableVideoCall.CallId, model.SessionId)
				.WithDataSet(TrackableVideoCall.CallAcceptedDeclined, isCallAccepted ? "yes" : "no")
				.WithDataSet(TrackableVideoCall.CallStartLocalTime, DateTime.Now.ToString("HH:mm:ss"))
				.WithDataSet(TrackableVideoCall.CallType, model.CallType == VoipCallType.VIDEO ? "Video" : "Audio")
				.WithDataSet(TrackableVideoCall.TimeToAcceptDeclineCall, _elapsedSeconds.ToString())
				.Build();

			var trackableAction = new TrackableActionBuilder()
				.WithId(TrackableVideoCall.CallRecieved)
				.WithContextData(trackCallAcceptanceData)
				.Build();

			_userTrackingAndFilteringService.Track(trackableAction);
		}
	}
}
