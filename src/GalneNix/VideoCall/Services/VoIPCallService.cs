/*
 * Holds the app's current VoIP call model and raises events when a call arrives, loses its
 * connection or ends. An incoming push payload is parsed into the model, and the backend
 * configuration for the call's origin is fetched. The connection fields from that configuration
 * are then merged into the model before ShowIncomingVoIPEvent fires. The model is shared state:
 * IsVideoCall, IsAudioCall and GetVoIPModel read it, and the load, set, take and mock methods
 * write it. The mock methods build a fixed local configuration instead of calling the backend.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Enums;
using GalneNix.Models.Push;
using GalneNix.Services;
using Microsoft.AppCenter.Analytics;
using Telecare.VideoCall.BusinessLayer;

namespace GalneNix.VideoCall.Services
{
	public class VoIPCallService : IVoIPCallService
	{
		private readonly ISerializationService _serializationService;
		private readonly IModelBackendService _modelBackendService;
		private readonly IBackendUrlService _backendUrlService;

		private VoIP VoIPModel { get; set; }

		/// <summary>
		/// Points at the most recently constructed instance; each constructor call overwrites it.
		/// </summary>
		public static VoIPCallService Instance { get; set; }

		public VoIPCallService(ISerializationService serializationService, IModelBackendService modelBackendService, IBackendUrlService backendUrlService)
		{
			_backendUrlService = backendUrlService;
			_modelBackendService = modelBackendService;
			_serializationService = serializationService;

			Instance = this;
		}

		/// <summary>
		/// When parsing throws, this returns false and sets the model to null, so a throwing parse
		/// leaves no earlier model behind.
		/// </summary>
		public bool LoadVOIPModelFromPayload(string payload)
		{
			try
			{
				VoIPModel = _serializationService.ParseJsonString<VoIP>(payload);
			}
			catch (Exception e)
			{
				Log.Exception(e);
				VoIPModel = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// A null model gives a Maybe marked invalid with no wrapped object; otherwise the Maybe is
		/// valid and wraps the current model.
		/// </summary>
		public Maybe<VoIP> GetVoIPModel()
		{
			if (VoIPModel is null)
			{
				return new MaybeBuilder<VoIP>()
						.WithIsValid(false)
						.Build();
			}

			return new MaybeBuilder<VoIP>()
				.WithIsValid(true)
				.WithWrappedObject(VoIPModel)
				.Build();
		}

		public async Task ReceivedIncomingVoIPAsync(string pushPayload, bool shouldShowIncomingView = true)
		{
			// The method does not return on a failed parse, so the backend configuration is still
			// fetched and merged; only the incoming event depends on this result.
			bool payloadLoaded = LoadVOIPModelFromPayload(pushPayload);

			// Called without an origin, so the URL follows the origin just parsed from the
			// payload, or Portal if there is no model.
			VoIP voipConfiguration = await GetVoipConfigurationFromBackend();
			if (voipConfiguration == null)
			{
				Log.Error("Error while fetching voip configuration");
				return;
			}

			if (VoIPModel == null)
			{
				VoIPModel = new VoIP();
			}

			// The push's call type and session id are copied into the configuration so that
			// TakeVoipConfiguration writes them back unchanged and the model keeps them from the
			// payload.
			voipConfiguration.CallType = VoIPModel.CallType;
			voipConfiguration.SessionId = VoIPModel.SessionId;
			voipConfiguration.Origin = VoIPModel.Origin;

			var eventName = "VOIPPush Received";
			// The hh specifier is a 12-hour clock, so tt adds the AM/PM designator to tell morning
			// from evening.
			var propertyDictionary = new Dictionary<string, string>
			{
				{"Time", $"{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}" },
				{"SessionId", VoIPModel.SessionId}
			};
			Analytics.TrackEvent(eventName, propertyDictionary);

			TakeVoipConfiguration(voipConfiguration);

			// Both conditions must hold. A failed parse or a false flag still updates the model
			// and tracks analytics, but raises no event.
			if (payloadLoaded && shouldShowIncomingView)
			{
				OnIncomingReceived(VoIPModel);
			}
		}

		public async Task<VoIP> GetVoipConfigurationFromBackend(VoipCallOrigin origin = VoipCallOrigin.None)
		{
			// An explicit origin wins, while None falls back to the model's origin, or to None
			// when there is no model. Only Cxx selects the Cxx URL; every other value selects the
			// portal URL. For example, origin None with a model origin of Cxx gives
			// VoipConfigurationCxx.
			var url = (origin == VoipCallOrigin.None ? (VoIPModel?.Origin ?? VoipCallOrigin.None) : origin) == VoipCallOrigin.Cxx ? _backendUrlService.VoipConfigurationCxx : _backendUrlService.VoipConfigurationPortal;
			return await _modelBackendService.GetModelObject<VoIP>(url, false);
		}

		public void SetVoIPModel(VoIP voipConfiguration)
		{
			VoIPModel = voipConfiguration;
		}

		public void MockVideo(string sessionId = null)
		{
			var iceServers = new List<IcelinkTurnServer>
			{
				new IcelinkTurnServer
				{
					Url = "turn:turn.icelink.fm:443",
					Username = "test",
					Password = "<turn-password>"
				},
				new IcelinkTurnServer
				{
					Url = "stun:turn.icelink.fm:3478",
					Username = null,
					Password = null
				}
			};

			var voipConfiguration = new VoIP
			{
				WebsyncUrl = "https://v4.websync.fm/websync.ashx",
				DomainName = "video-test.example",
				DomainKey = "<icelink-domain-key>",
				SessionId = sessionId,
				FirstName = "Foo",
				LastName = "Bar",
				CallType = VoipCallType.VIDEO,
				IceServers = iceServers
			};

			// TakeVoipConfiguration writes into the existing model, so one must exist first.
			if (VoIPModel == null)
			{
				VoIPModel = new VoIP();
			}
			TakeVoipConfiguration(voipConfiguration);

			// With no arguments, the session id and call type from the configuration just taken
			// are kept.
			MockReceivedCall();
		}

		public void MockAudio(string sessionId = null)
		{
			var iceServers = new List<IcelinkTurnServer>
			{
				new IcelinkTurnServer
				{
					Url = "turn:turn.icelink.fm:443",
					Username = "test",
					Password = "<turn-password>"
				},
				new IcelinkTurnServer
				{
					Url = "stun:turn.icelink.fm:3478",
					Username = null,
					Password = null
				}
			};

			var voipConfiguration = new VoIP
			{
				WebsyncUrl = "https://v4.websync.fm/websync.ashx",
				DomainName = "video-test.example",
				DomainKey = "<icelink-domain-key>",
				SessionId = sessionId,
				FirstName = "Foo",
				LastName = "Bar",
				CallType = VoipCallType.AUDIO,
				IceServers = iceServers
			};

			if (VoIPModel == null)
			{
				VoIPModel = new VoIP();
			}
			TakeVoipConfiguration(voipConfiguration);

			MockReceivedCall();
		}

		/// <summary>
		/// This writes into the model without creating it, so a model must already be set. A null
		/// session id or a None call type leaves the current value in place.
		/// </summary>
		public void MockReceivedCall(string sessionId = null, VoipCallType callType = VoipCallType.None)
		{
			if (sessionId != null)
			{
				VoIPModel.SessionId = sessionId;
			}

			if (callType != VoipCallType.None)
			{
				VoIPModel.CallType = callType;
			}

			OnIncomingReceived(VoIPModel);
		}

		/// <summary>
		/// Copies only the connection fields, session id and call type onto the model; the name and
		/// origin stay as they were. The model must be non-null.
		/// </summary>
		public void TakeVoipConfiguration(VoIP voipConfiguration)
		{
			VoIPModel.WebsyncUrl = voipConfiguration.WebsyncUrl;
			VoIPModel.DomainName = voipConfiguration.DomainName;
			VoIPModel.DomainKey = voipConfiguration.DomainKey;
			VoIPModel.SessionId = voipConfiguration.SessionId;
			VoIPModel.IceServers = voipConfiguration.IceServers;
			VoIPModel.CallType = voipConfiguration.CallType;
		}

		public bool IsVideoCall() => VoIPModel != null && VoIPModel.CallType == VoipCallType.VIDEO;

		public bool IsAudioCall() => VoIPModel != null && VoIPModel.CallType == VoipCallType.AUDIO;

		public event EventHandler<VoIP> ShowIncomingVoIPEvent;
		public event EventHandler OnConnectionLost;
		public event EventHandler OnCallEnded;

		public void OnIncomingReceived(VoIP voip)
		{
			ShowIncomingVoIPEvent?.Invoke(this, voip);
		}

		public void NotifyConnectionLost()
		{
			// With no subscriber, this returns before the analytics event is tracked, whereas
			// NotifyCallEnded tracks its event whether or not anyone listens.
			if (OnConnectionLost == null)
			{
				return;
			}

			var eventName = "VOIP ConnectionLost";
			var propertyDictionary = new Dictionary<string, string>
			{
				{"Time", $"{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}" },
				{"SessionId", VoIPModel?.SessionId}
			};
			Analytics.TrackEvent(eventName, propertyDictionary);

			OnConnectionLost(this, null);
		}

		public void NotifyCallEnded()
		{
			var eventName = "VOIP CallEnded";
			var propertyDictionary = new Dictionary<string, string>
			{
				{"Time", $"{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}" },
				{"SessionId", VoIPModel?.SessionId}
			};
			Analytics.TrackEvent(eventName, propertyDictionary);

			OnCallEnded?.Invoke(this, null);
		}
	}
}
