/*
 * Backs a debug page for video calls with three commands. One fetches the portal VoIP
 * configuration and shows it as text, one raises a simulated incoming video call, and one toggles
 * whether audio calls carry only an audio stream. The fetched configuration replaces the VoIP
 * service's model, and the mock call raises its event with that model, so a fetch first supplies
 * the model the simulated call needs. The toggle's state lives in the video call component and is
 * mirrored into AudioCallSetupSwitchActive for binding.
 */
using System.Windows.Input;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Enums;
using GalneNix.Models.Push;
using GalneNix.VideoCall.Services;
using Telecare.VideoCall;
using Telecare.VideoCall.BusinessLayer;

namespace GalneNix.ViewModels.Debugging
{
	public class DebugVideoCallViewModel : PropertyChangedHandlerBase, INavigateable
	{
		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
		private readonly IVideoCallComponent _videoCallComponent;
		private readonly IVoIPCallService _voIpCallService;
		private readonly ICommandFactoryService _commandFactoryService;
		private ICommand _getVideoCallConfigurationCommand;
		private string _videoCallConfiguration;
		private ICommand _mockVideoCallCommand;
		private string _sessionId;
		private bool _audioCallSetupSwitchActive;

		public ICommand VideoCallConfigurationCommand
		{
			get => _getVideoCallConfigurationCommand;
			set => SetValue(ref _getVideoCallConfigurationCommand, value);
		}

		public string VideoCallConfiguration
		{
			get => _videoCallConfiguration;
			set => SetValue(ref _videoCallConfiguration, value);
		}

		public ICommand MockVideoCallCommand
		{
			get => _mockVideoCallCommand;
			set => SetValue(ref _mockVideoCallCommand, value);
		}

		public string SessionId
		{
			get => _sessionId;
			set => SetValue(ref _sessionId, value);
		}

		public ICommand SwitchAudioStreamSetupCommand { get; set; }

		public bool AudioCallSetupSwitchActive
		{
			get => _audioCallSetupSwitchActive;
			set => SetValue(ref _audioCallSetupSwitchActive, value);
		}

		public DebugVideoCallViewModel(IVoIPCallService voIpCallService, ICommandFactoryService commandFactoryService, INavigationService<PropertyChangedHandlerBase> navigationService, IVideoCallComponent videoCallComponent)
		{
			_navigationService = navigationService;
			_videoCallComponent = videoCallComponent;
			_commandFactoryService = commandFactoryService;
			_voIpCallService = voIpCallService;

			InitGetVideoCallConfigurationCommand();
			InitMockVideoCallCommand();
			InitSwitchAudioStreamSetup();
		}

		private void InitSwitchAudioStreamSetup()
		{
			// The switch starts from the component's current flag rather than from a default.
			AudioCallSetupSwitchActive = _videoCallComponent.IsOnlyAudioStreamInAudioCall;

			void SwitchAudioCallSetup()
			{
				// Reads the component rather than the bound property, so each flip inverts the
				// flag the component currently holds.
				var onlyAudioStreamInAudioCall = !_videoCallComponent.IsOnlyAudioStreamInAudioCall;
				AudioCallSetupSwitchActive = onlyAudioStreamInAudioCall;
				_videoCallComponent.IsOnlyAudioStreamInAudioCall = onlyAudioStreamInAudioCall;
			}

			SwitchAudioStreamSetupCommand = _commandFactoryService.Create((System.Action) SwitchAudioCallSetup);
		}

		private void InitGetVideoCallConfigurationCommand()
		{
			// async void: an exception from the fetch is not observed by the command, so it is caught here.
			async void GetVideoCallConfiguration()
			{
				try
				{
					// Portal is passed explicitly, so the URL ignores whatever origin the current
					// model holds.
					var voipConfiguration = await _voIpCallService.GetVoipConfigurationFromBackend(VoipCallOrigin.Portal);
					// A null result is still stored as the model; the ToString call then throws,
					// and the catch shows that exception's message instead.
					_voIpCallService.SetVoIPModel(voipConfiguration);
					VideoCallConfiguration = voipConfiguration.ToString();
				}
				catch (System.Exception ex)
				{
					VideoCallConfiguration = ex.Message;
				}
			}

			VideoCallConfigurationCommand = _commandFactoryService.Create((System.Action) GetVideoCallConfiguration);
		}

		private void InitMockVideoCallCommand()
		{
			// Forces the VIDEO call type and applies SessionId only when it is non-null, then
			// raises the incoming event with the service's current model, which must already
			// exist.
			void MockVideoCall()
			{
				(_voIpCallService as VoIPCallService).MockReceivedCall(SessionId, VoipCallType.VIDEO);
			}

			MockVideoCallCommand = _commandFactoryService.Create((System.Action) MockVideoCall);
		}

		public void NavigatedTo(BaseNavigationArgs arg)
		{
		}

		public void NavigateFrom(BaseNavigationArgs arg)
		{
		}
	}
}
