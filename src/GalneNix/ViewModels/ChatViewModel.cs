/*
 * Chat screen view model that keeps ChatMessages in sync with IChatRepository, sends new messages
 * and keeps unsent drafts. Repository updates arrive through InteractionUpdated and are marshalled
 * to the UI thread by OnUpdate. There they replace the message list and unread incoming messages
 * are marked as read on the backend. Sending inserts the message locally as outgoing, clears the
 * entry, then sends and tracks it. NavigatedTo attaches handlers and restores a draft from the
 * local value store; NavigateFrom detaches them and writes the current text back as the draft.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telravio.Core;
using Telravio.Core.Logging;
using Telravio.Core.Navigation;
using Xamarin.Forms;

using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.UserTacking;
using GalneNix.Repositories;
using GalneNix.Services;

namespace GalneNix.ViewModels
{
	public class ChatViewModel : BaseViewModel, INavigateable
	{
		private readonly IInteractionsBackendService _interactionsBackendService;
		private bool _sendButtonEnabled;
		private string _chatMessageContent;
		private readonly IUserDataBackendService _userDataService;
		private readonly IAppConnectivityService _appConnectivityService;
        private readonly ILocalValueStoreService _localValueStoreService;
		private readonly IChatRepository _chatRepository;
		private ObservableCollection<ChatInteraction> _chatMessages;
		private readonly IUiThreadProviderService _uiThreadProviderService;
		private readonly IUserTrackingAndFilteringService _userTrackingService;
		private readonly IJourneyDataService _journeyDataService;
		private readonly INotificationPlatformService _notificationPlatformService;

		public ICommand SendMessageCommand { get; private set; }

		public bool SendButtonEnabled
		{
			get { return _sendButtonEnabled; }
			set
			{
				_sendButtonEnabled = value;
				// Raises a change even when the value is unchanged, unlike SetValue.
				NotifyPropertyChange();
			}
		}

		public string ChatMessageContent
		{
			get { return _chatMessageContent; }
			set
			{
                // SetValue returns false for an equal value, so the button state is only
                // re-evaluated on a real change.
                if (!SetValue(ref _chatMessageContent, value))
			    {
			        return;
			    }
			    CheckSendButtonEnabledState(_chatMessageContent);
			}
		}

		public ObservableCollection<ChatInteraction> ChatMessages
		{
			get
			{
				return _chatMessages;
			}

            set
            {
                SetValue(ref _chatMessages, value);
            }
		}

        public ChatViewModel(
			IUserDataBackendService userService,
			IAppConnectivityService appConnectivityService,
			ILocalValueStoreService localValueStoreService, 
			IChatRepository chatRepository,
			IInteractionsBackendService interactionsBackendService, 
			IUiThreadProviderService uiThreadProviderService, 
			IUserTrackingAndFilteringService userTrackingService,
			IJourneyDataService journeyDataService, 
			INotificationPlatformService notificationPlatformService)
        {
            _userTrackingService = userTrackingService;
            _uiThreadProviderService = uiThreadProviderService;
            _chatRepository = chatRepository;
            _localValueStoreService = localValueStoreService;
			_appConnectivityService = appConnectivityService;
			_userDataService = userService;
            _interactionsBackendService = interactionsBackendService;
			_journeyDataService = journeyDataService;
			_notificationPlatformService = notificationPlatformService;

			InitSendButton();
			ChatMessages = new ObservableCollection<ChatInteraction>();

            // Removing before adding keeps a single OnUpdate handler; NavigatedTo repeats the same
            // pair.
            UnsubscribeInteractionUpdated();
			_chatRepository.InteractionUpdated += OnUpdate;

            // ReloadData is async void, so the constructor returns before loading finishes.
            ReloadData();
		}

		private void ClearNotifications()
		{
			// Runs after each update handled by OnUpdate and when NavigatedTo restores a draft.
			_notificationPlatformService.ClearNotification(1);
		}

	    private void UnsubscribeInteractionUpdated()
	    {
	        _chatRepository.InteractionUpdated -= OnUpdate;
	    }

	    private void OnUpdate(object sender, InteractionEventArgs eventArgs)
		{
			// The async lambda runs as a fire-and-forget Action; notifications are cleared only
			// after the list update and read-marking complete.
			Action updateMessagesActionAndClearNotifications = async () =>
			{
			    await UpdateMessagesAsync(eventArgs.Interactions);
                ClearNotifications();
			};
			_uiThreadProviderService.ExecuteOnUiThread(updateMessagesActionAndClearNotifications);
	    }

		private async Task UpdateMessagesAsync(IEnumerable<ChatInteraction> interactions)
		{
			// The set drops duplicate interactions according to ChatInteraction equality; the new
			// list follows the set's enumeration order.
			var receivedMessages = new HashSet<ChatInteraction>();
			ChatMessages.Clear();
			foreach (var interaction in interactions)
			{
				receivedMessages.Add(interaction);
			}

			// Assigning a new collection raises one property change for bindings rather than one
			// change per item.
			ChatMessages = new ObservableCollection<ChatInteraction>(receivedMessages);
			// Every message in the new list is passed on; MarkMessagesAsReadAsync picks out the
			// unread incoming ones.
			await MarkMessagesAsReadAsync(ChatMessages.ToList());
		}

		private void InitSendButton()
		{
			SendMessageCommand = new Xamarin.Forms.Command(async selection =>
			{
				try
				{
					// Captured before inserting, because the insert action clears
					// ChatMessageContent.
					var chatMessageContent = ChatMessageContent;
					// The message is shown locally as outgoing before the send; if sending throws,
					// it stays in the list and the exception is logged.
					InsertChatMessageWithContentWithIsIncoming(ChatMessageContent, false);
					await _chatRepository.SendChatMessage(chatMessageContent);
					// Tracking runs only after the send completes without an exception.
					TrackSendMessage();
				}
				catch (Exception ex)
				{
					Log.Exception(ex);
				}
			});
		}

		private void TrackSendMessage()
		{
			var chatDatSet = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackableHCPInteraction.ChatMessageDataSetId, TrackableHCPInteraction.ChatMessageDataSetValue)
				.Build();
			var action = new TrackableActionBuilder()
				.WithId(TrackableHCPInteraction.HCPId)
				.WithContextData(chatDatSet)
				.WithTrackOnce(TrackOnceType.OnceForAction)
				.Build();
			_userTrackingService.Track(action);
		}

		private void InsertChatMessageWithContentWithIsIncoming(string chatMessage, bool isIncoming)
		{
			var message = new ChatInteractionBuilder()
				.WithText(chatMessage)
				.WithIsIncoming(isIncoming)
				.Build();
			
			InsertMessage(message);
		}

		private void CheckSendButtonEnabledState(string chatMessageContent)
		{
			var isOnline = _appConnectivityService.IsOnline;
			var isChatContentEmptyTextEmpty  = !string.IsNullOrEmpty(chatMessageContent);
			// Example: "hi" while offline gives false, and an empty string while online also gives
			// false; only non-empty text while online enables sending.
			SendButtonEnabled =	isChatContentEmptyTextEmpty && isOnline;
		}

		public void InsertMessage(ChatInteraction message)
		{
			Action insertMessageAction = () =>
			{
				ChatMessages.Add(message);
			    // Clearing the entry also disables the send button through ChatMessageContent's
			    // setter.
			    ClearChatMessageContent();
			};

		    // Without a UI thread service, the insert runs inline on the caller's thread.
		    if (_uiThreadProviderService == null)
		    {
                Log.Error("Dependency not set");
                insertMessageAction();
                return;
            }

            _uiThreadProviderService.ExecuteOnUiThread(insertMessageAction);
        }

	    private void ClearChatMessageContent()
	    {
	        ChatMessageContent = string.Empty;
	    }

	    public override async void ReloadData()
		{
			// When online, the refreshed data reaches ChatMessages only through InteractionUpdated
			// and OnUpdate; when offline, stored interactions are applied directly.
			if (_appConnectivityService.IsOnline)
			{
				try
				{
					await _chatRepository.UpdateInteractionsAsync();
				}
				catch (Exception e)
				{
					Log.Exception(e);
				}
			}
			else
			{
				var interactions = await _chatRepository.GetStoredInteractions();
				await UpdateMessagesAsync(interactions);
			}
		}

		private async Task MarkMessagesAsReadAsync(List<ChatInteraction> receivedMessages)
		{
			var unReadIncomingMessageUris = new List<string>();
			foreach (var message in receivedMessages)
			{
				// Only incoming messages without a ReadOnDate are collected; outgoing messages are
				// never marked.
				if (!message.ReadOnDate.HasValue && message.IsIncoming)
				{
					unReadIncomingMessageUris.Add(message.Uri);
				}
			}
		    // Called even when no unread message was found, passing an empty list.
		    await _interactionsBackendService.MarkAllInteractionsAsReadAndUpdateBadges(unReadIncomingMessageUris);
	    }

		public void NavigatedTo(BaseNavigationArgs arg)
		{
			// Connectivity is watched only between NavigatedTo and NavigateFrom, which removes the
			// handler.
			RegisterForStateChanged();
            UnsubscribeInteractionUpdated();
			_chatRepository.InteractionUpdated += OnUpdate;
		    var readStringValue = _localValueStoreService.ReadStringValue(ChatInteraction.SerializationKeyForLocalValueStore);
            
            // An empty or missing draft sets the entry to empty and returns before notifications
            // are cleared.
            if (string.IsNullOrEmpty(readStringValue))
            {
                ChatMessageContent = string.Empty;
                return;
            }
            ChatMessageContent = readStringValue;
            // Once the draft is loaded into the entry, the stored value is overwritten with null.
            WriteIntoChatMessageCache(null);
			ClearNotifications();
		}

		private void RegisterForStateChanged()
		{
			UnregisterForStateChanged();
			_appConnectivityService.StateChanged += OnConnectivityStateChanged;
		}

		private void UnregisterForStateChanged()
		{
			_appConnectivityService.StateChanged -= OnConnectivityStateChanged;
		}

		private void OnConnectivityStateChanged(object sender, ConnectivityState changedState)
		{
			// Any state other than NotConnected reloads data and enables sending, whatever the
			// entry holds.
			if (changedState.Equals(ConnectivityState.NotConnected))
			{
				SendButtonEnabled = false;
			    return;
			}
            ReloadData();
		    SendButtonEnabled = true;
		}

		public async void NavigateFrom(BaseNavigationArgs arg)
        {
			UnregisterForStateChanged();
            UnsubscribeInteractionUpdated();
            // Stores the current text even when it is empty; NavigatedTo treats an empty value as
            // no draft.
            CacheWrittenMessageBecauseOfOfflineConnectivityState();
		    // The method is async void, so the caller does not wait for the journey fetch.
		    await _journeyDataService.GetJourneyOnlineAsync();
        }

        public virtual void CacheWrittenMessageBecauseOfOfflineConnectivityState()
        {
			WriteIntoChatMessageCache(ChatMessageContent);
        }

        private void WriteIntoChatMessageCache(string toWrite)
        {
            _localValueStoreService.StoreStringValue(ChatInteraction.SerializationKeyForLocalValueStore, toWrite);
        }
    }
}
