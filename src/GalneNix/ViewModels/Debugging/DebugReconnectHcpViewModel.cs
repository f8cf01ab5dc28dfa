/*
 * Reconnects the app to a chosen backend environment using a web code, then reloads the user's
 * journey, settings and interactions. The button's command first sets the configuration service's
 * environment from the selected name. If the user-defined environment is chosen, it waits for a
 * custom URL, then logs in and fetches data in a fixed order. _userDefinedUrlEntered carries that
 * wait between the alert callback and the command. Results and failures appear through
 * ReconnectionStatus.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using GalneNix.Builder;
using GalneNix.Models;
using GalneNix.Models.Push;
using GalneNix.Services;

namespace GalneNix.ViewModels.Debugging
{
	public class DebugReconnectHcpViewModel : PropertyChangedHandlerBase
	{
		private readonly ICommandFactoryService _commandFactoryService;
		private readonly IAuthBackendService _authBackendService;
		private readonly IJourneyDataService _journeyDataService;
		private readonly IHearingDeviceService _hearingDeviceService;
		private readonly ISettingsService _settingsService;
		private readonly IInteractionsBackendService _interactionsBackendService;
		private readonly IConfigurationService _configurationService;
		private readonly IAlertService _alertService;

		/// <summary>
		/// Offers four fixed environments; UserDefined is not among them, though
		/// SelectedEnvironment can still hold it when it is taken from the configuration service.
		/// </summary>
		private IEnumerable<string> _environments = new List<string> { AppConfig.Staging.ToString(), AppConfig.Testing.ToString(), AppConfig.Production.ToString(), AppConfig.Integration.ToString() };
		private string _selectedEnvironment = AppConfig.Production.ToString();
		private string _reconnectionStatus = String.Empty;

		private ButtonViewModel _reconnectButtonViewModel;
		private string _firstPartWebCode;
		private string _secondPartWebCode;
		private string _webCode;
		/// <summary>
		/// Starts completed so that a reconnect without a custom URL does not wait. It is replaced
		/// with a pending task only when the user-defined environment is chosen.
		/// </summary>
		private Task _userDefinedUrlEntered = Task.CompletedTask;

		public ButtonViewModel ReconnectButtonViewModel
		{
			get => _reconnectButtonViewModel;
			set => SetValue(ref _reconnectButtonViewModel, value);
		}

		public string FirstPartWebCode
		{
			get => _firstPartWebCode;
			set => SetValue(ref _firstPartWebCode, value);
		}

		public string SecondPartWebCode
		{
			get => _secondPartWebCode;
			set => SetValue(ref _secondPartWebCode, value);
		}

		public string WebCode
		{
			get => _webCode;
			set => SetValue(ref _webCode, value);
		}

		public IEnumerable<string> Environments
		{
			get => _environments;
			set => SetValue(ref _environments, value);
		}

		public string SelectedEnvironment
		{
			get => _selectedEnvironment;
			set => SetValue(ref _selectedEnvironment, value);
		}

		public string ReconnectionStatus
		{
			get => _reconnectionStatus;
			set => SetValue(ref _reconnectionStatus, value);
		}

		public DebugReconnectHcpViewModel(
			ICommandFactoryService commandFactoryService,
			IAuthBackendService authBackendService,
			IJourneyDataService journeyDataService,
			IHearingDeviceService hearingDeviceService,
			ISettingsService settingsService,
			IInteractionsBackendService interactionsBackendService,
			IConfigurationService configurationService,
			IAlertService alertService)
		{
			_commandFactoryService = commandFactoryService;
			_authBackendService = authBackendService;
			_journeyDataService = journeyDataService;
			_hearingDeviceService = hearingDeviceService;
			_settingsService = settingsService;
			_interactionsBackendService = interactionsBackendService;
			_configurationService = configurationService;
			_alertService = alertService;

			InitReconnectButton();
			// Starts from the configuration service's current environment, overriding the field's
			// Production default.
			SelectedEnvironment = _configurationService.AppConfig.ToString();
		}

		private void InitReconnectButton()
		{
			// This async lambda is passed as an Action, so its exceptions cannot reach the
			// command. The catch below turns them into a status message and a log entry.
			Action reconnect = async () =>
			{
				try
				{
					SetEnvironmentFromSelectedEnvironment();
					await _userDefinedUrlEntered;

					//must happen before JourneyDataService.GetJourney because we need the token for the request
					await _authBackendService.LoginWithWebCodeAndStoreCredentials(WebCode);

					Journey journey = await _journeyDataService.GetJourneyOnlineAsync();

					// A null journey ends the flow before the hearing device, settings and
					// interactions are touched.
					if (journey is null)
					{
						ReconnectionStatus = "Failure during reconnecting, check logs";
						return;
					}

					ReconnectionStatus = "Successfully reconnected.";

					_hearingDeviceService.SetCurrentHearingDevice(journey);
					await _settingsService.GetSettingsOnlineAsync();
					//this MUST happen after settingsService.GetSettingsOnlineAsync sind getting interactions depends on a newly set model config
					await _interactionsBackendService.GetInteractions();
				}
				catch (Exception e)
				{
					ReconnectionStatus = "Exception during reconnecting, check logs";
					Log.Exception(e);
				}
			};

			var reconnectCommand = _commandFactoryService.Create(reconnect);
			ReconnectButtonViewModel = new ButtonViewModelBuilder().WithCommand(reconnectCommand).Build();
		}

		private void SetEnvironmentFromSelectedEnvironment()
		{
			// When the name does not parse, TryParse leaves appConfig at the enum's zero value,
			// and that value is still applied below.
			Enum.TryParse(SelectedEnvironment, out AppConfig appConfig);
			_userDefinedUrlEntered = Task.CompletedTask;
			// The input alert only collects the URL through a callback; the reconnect waits for
			// that callback before logging in.
			if (Equals(appConfig, AppConfig.UserDefined))
			{
				HandleUserDefinedAppConfig();
			}
			// The environment is set at once, before any custom URL arrives; the reconnect only
			// goes on to log in after awaiting that URL.
			_configurationService.AppConfig = appConfig;
		}

		private void HandleUserDefinedAppConfig()
		{
			var urlEntered = new TaskCompletionSource<bool>();
			// Storing the pending task before the alert is shown lets the reconnect await it as
			// soon as this method returns.
			_userDefinedUrlEntered = urlEntered.Task;
			var inputAlertCreationArgs = new InputAlertCreationArgs(
				"Custom backend URL",
				"Please insert the URL to connect to",
				"Done",
				environmentAsString =>
				{
					_configurationService.UserDefinedBackendUrl = environmentAsString;
					// TrySetResult tolerates the callback running more than once; only the first
					// call completes the task.
					urlEntered.TrySetResult(true);
				});
			_alertService.ShowInputAlert(inputAlertCreationArgs);
		}
	}
}
