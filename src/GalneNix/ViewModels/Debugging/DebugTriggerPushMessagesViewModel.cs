/*
 * Builds and fires a local notification for testing. Its inputs are a user-entered title, body,
 * badge count, delay, repeat flag, push type and key-value payload. The payload commands all edit
 * one shared dictionary, and triggering hands that dictionary with the other fields to the local
 * notification service. Failures from the service or from adding payload entries appear in
 * ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Services;

namespace GalneNix.ViewModels.Debugging
{
	public class DebugTriggerPushMessagesViewModel : PropertyChangedHandlerBase
	{
		private readonly ILocalNotificationService _localNotificationService;
		private readonly ICommandFactoryService _commandFactoryService;
		private readonly IAlertMessageService _alertMessageService;

		private int _badgeCount;
		private string _title;
		private string _bodyContent;
		private int _timeInSecondsUntilNotificationIsShown;
		private bool _repeatable;
		private string _errorMessage;
		private string _selectedPushType;

		public ICommand TriggerLocalNotificationCommand { get; set; }
		public int BadgeCount
		{
			get => _badgeCount;
			set => SetValue(ref _badgeCount, value);
		}

		public string Title
		{
			get => _title;
			set => SetValue(ref _title, value);
		}

		public string BodyContent
		{
			get => _bodyContent;
			set => SetValue(ref _bodyContent, value);
		}

		public int TimeInSecondsUntilNotificationIsShown
		{
			get => _timeInSecondsUntilNotificationIsShown;
			set => SetValue(ref _timeInSecondsUntilNotificationIsShown, value);
		}

		public bool Repeatable
		{
			get => _repeatable;
			set => SetValue(ref _repeatable, value);
		}

		public string ErrorMessage
		{
			get => _errorMessage;
			set => SetValue(ref _errorMessage, value);
		}
		public ICommand ClearNotificationsCommand { get; set; }
		public IEnumerable<string> PushTypes { get; set; }

		public string SelectedPushType
		{
			get => _selectedPushType;
			set => SetValue(ref _selectedPushType, value);
		}

		private string _newPayloadKey;
		public string NewPayloadKey
		{
			get => _newPayloadKey;
			set => SetValue(ref _newPayloadKey, value);
		}
		private string _newPayloadValue;
		public string NewPayloadValue
		{
			get => _newPayloadValue;
			set => SetValue(ref _newPayloadValue, value);
		}

		public ICommand AddPayloadCommand { get; set; }
		public ICommand ClearPayloadCommand { get; set; }
		public ICommand ShowPayloadCommand { get; set; }

		/// <summary>
		/// Shared by the add, clear and show commands and by the notification args. Keys are
		/// unique, so adding an existing key fails.
		/// </summary>
		private readonly Dictionary<string, string> _notificationPayload = new Dictionary<string, string>();

		public DebugTriggerPushMessagesViewModel(ILocalNotificationService localNotificationService, ICommandFactoryService commandFactoryService, IAlertMessageService alertMessageService)
		{
			_alertMessageService = alertMessageService;
			_localNotificationService = localNotificationService;
			_commandFactoryService = commandFactoryService;

			TriggerLocalNotificationCommand = _commandFactoryService.Create(OnTriggerLocalNotification);

			ClearNotificationsCommand = _commandFactoryService.Create(() => { _localNotificationService.ClearAllNotificationsForApp(); });

			// Names come from PushNotificationType, and the set holds each name once.
			var pushTypes = new HashSet<string>();

			foreach (var pushType in Enum.GetValues(typeof(PushNotificationType)))
			{
				pushTypes.Add(pushType.ToString());
			}

			PushTypes = pushTypes;
			// Requires at least one enum member, since First throws on an empty sequence.
			SelectedPushType = PushTypes.First();

			AddPayloadCommand = _commandFactoryService.Create(() =>
			{
				try
				{
					// Dictionary.Add throws on a duplicate or null key. The exception's message is
					// shown, and the entered key and value stay in place so they can be corrected.
					_notificationPayload.Add(NewPayloadKey, NewPayloadValue);
					NewPayloadKey = String.Empty;
					NewPayloadValue = String.Empty;
				}
				catch (Exception e)
				{
					ErrorMessage = e.Message;
				}
			});

			ClearPayloadCommand = _commandFactoryService.Create(() => { _notificationPayload.Clear(); });

			ShowPayloadCommand = _commandFactoryService.Create(() =>
			{
				var payloadAsString = String.Empty;

				foreach (var itemInPayload in _notificationPayload)
				{
					// Nothing separates the key from the word Value, so key id and value 7 give
					// "Key: idValue: 7". An empty payload shows an empty alert.
					payloadAsString += "Key: " + itemInPayload.Key + "Value: " + itemInPayload.Value + Environment.NewLine;
				}
				_alertMessageService.ShowInfoAlert(payloadAsString);
			});
		}

		private void OnTriggerLocalNotification()
		{
			// A new GUID is made on every trigger, giving each triggered notification its own
			// identifier.
			var localNotificationArgs = new ShowLocalNotificationArgs
			{
				Identifier = Guid.NewGuid().ToString(),
				Title = Title,
				BodyText = BodyContent,
				PushType = SelectedPushType,
				TimeInSecondsUntilNotificationIsShown = TimeInSecondsUntilNotificationIsShown,
				BadgeCount = BadgeCount,
				IsRepeating = Repeatable,
				Payload = _notificationPayload
			};

			// Success clears any earlier error; otherwise the service's message replaces it.
			if (_localNotificationService.TryShowLocalNotification(localNotificationArgs, out var errorMessage))
			{
				ErrorMessage = String.Empty;
				return;
			}

			ErrorMessage = errorMessage;
		}
	}
}
