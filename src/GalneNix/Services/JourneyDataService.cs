/*
 * Supplies journey data from a local cache or the backend and raises events when that data
 * changes. On construction it subscribes to app life-cycle events and, on a background task,
 * initializes the local store and announces any cached journey through JourneyDataChanged.
 * GetJourneyDataAsync goes to the backend only when the app is online and nothing is cached;
 * otherwise it wraps the cached journey and marks it as coming from the local cache. A successful
 * backend fetch stores the result and raises JourneyDataChanged; it also raises JourneyStarted
 * when the cached status was PREFITTING and the new one is OPEN. Each resume event triggers such a
 * fetch.
 */
using System;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Enums;
using GalneNix.Models;

namespace GalneNix.Services
{
	public class JourneyDataService : IJourneyDataService
	{
		readonly IAppConnectivityService _appConnectivityService;
		readonly IJourneyBackendService _journeyBackendService;
		readonly IJourneyLocalDataService _localJourneyDataService;
		readonly IUiThreadProviderService _uiThreadProviderService;
		readonly ILifeCycleService _lifeCycleService;

	  public JourneyDataService (IJourneyLocalDataService localJourneyDataService, IJourneyBackendService journeyBackendService, IAppConnectivityService appConnectivityService, IUiThreadProviderService uiThreadProviderService, ILifeCycleService lifeCycleService)
		{
			this._uiThreadProviderService = uiThreadProviderService;
			this._localJourneyDataService = localJourneyDataService;
			this._journeyBackendService = journeyBackendService;
			this._appConnectivityService = appConnectivityService;
			this._lifeCycleService = lifeCycleService;
			RegisterForLifeCycleService();
			// This work is not awaited, so callers can reach the service before the local store
			// has finished Initialize.
			Task.Run(async() => {
				await _localJourneyDataService.Initialize();
				var offlineJourneyData = GetOfflineJourney();
				if (offlineJourneyData == null)
					return;
				TriggerJourneyDataChanged(offlineJourneyData);
			});
		}
  
		public event EventHandler<Journey> JourneyDataChanged;
		public event EventHandler JourneyStarted;
		void RegisterForLifeCycleService ()
		{
			// Removing the handler first keeps it from being attached twice.
			UnRegisterForLifeCycleService();
			_lifeCycleService.OnLifeCycleEvent += OnLifeCycleEvent;
		}
		void UnRegisterForLifeCycleService ()
		{
			_lifeCycleService.OnLifeCycleEvent -= OnLifeCycleEvent;
		}
		async void OnLifeCycleEvent (object sender, LifeCycleEvent e)
		{
			if (e == LifeCycleEvent.Resume)
			{
				await GetJourneyDataOnlineAsync();
			}
		}
		public async Task<Maybe<JourneyData>> GetJourneyDataAsync ()
		{
			var isOnline = _appConnectivityService.IsOnline;
			var offlineJourney = GetOfflineJourney();
			bool offlineJourneyIsNotAvailable = offlineJourney == null;
			// Cached data wins even when the app is online; the backend is read here only while
			// the cache is empty.
			if (isOnline && offlineJourneyIsNotAvailable)
			{
				// If the online path returns null, for example after a failure with no cache,
				// CreateMaybeForJourneyData marks the Maybe as invalid.
				return CreateMaybeForJourneyData(await GetJourneyDataOnlineAsync());
			}
			var journeyDataToReturn = JourneyData.FromOfflineJourney(offlineJourney);
			journeyDataToReturn.IsFromLocalCache = true;
			return CreateMaybeForJourneyData(journeyDataToReturn);
		}
		public Journey GetOfflineJourney ()
		{
			return _localJourneyDataService.DataItem;
		}
		static Maybe<JourneyData> CreateMaybeForJourneyData (JourneyData journeyData)
		{
			var journeyDataIsValid = JourneyDataIsValid(journeyData);
			return new MaybeBuilder<JourneyData>()
				.WithIsValid(journeyDataIsValid)
				.WithWrappedObject(journeyData)
				.Build();
		}
		static bool JourneyDataIsValid (JourneyData journeyData)
		{
			return journeyData != null;
		}
		public async Task<JourneyData> GetJourneyDataOnlineAsync ()
		{
			try
			{
				return JourneyData.FromOnlineJourney(await GetJourneyOnlineAsync());
			}
			catch (Exception) 
			{
				// Falls back to the cached value without querying the backend again.
				return this.GetStoredJourneyData().Object;
			} 
		}
		/// <summary>
		/// Being offline and getting no journey from the backend both fall back to the cached
		/// journey; JourneyDataChanged is still raised, possibly with null.
		/// </summary>
		public async Task<Journey> GetJourneyOnlineAsync ()
		{
			if (!_appConnectivityService.IsOnline)
			{
				var offlineJourney = this.GetOfflineJourney();
				TriggerJourneyDataChanged(offlineJourney);
				return offlineJourney;
			}
			Journey journeyFromBackend = await _journeyBackendService.GetJourney();
			if (journeyFromBackend == null)
			{
				var offlineJourney = this.GetOfflineJourney();
				TriggerJourneyDataChanged(offlineJourney);
				return offlineJourney;
			}
			// The previous cached journey is read before the new one is stored, so the status
			// change is compared against the old value.
			var offlineJourneyBeforePersisting = this.GetOfflineJourney();
			await _localJourneyDataService.StoreDataItemAsync(journeyFromBackend);
			TriggerJourneyDataChanged(journeyFromBackend);
			if (offlineJourneyBeforePersisting != null)
			{
				TriggerJourneyStarted(offlineJourneyBeforePersisting.JourneyStatus, journeyFromBackend.JourneyStatus);
			}
			return journeyFromBackend;
		}
		void TriggerJourneyDataChanged (Journey journey)
		{
			if (JourneyDataChanged == null)
				return;
			JourneyDataChanged.Invoke(this, journey);
		}
		public void TriggerJourneyStarted ()
		{
			if (JourneyStarted == null)
				return;
			JourneyStarted.Invoke(this, null);
		}
		void TriggerJourneyStarted (JourneyStatus offlineJourneyStatus, JourneyStatus onlineJourneyStatus)
		{
			// Only the PREFITTING to OPEN change counts as the journey starting; every other
			// combination raises nothing.
			var prefittingToOpen = offlineJourneyStatus == JourneyStatus.PREFITTING && onlineJourneyStatus == JourneyStatus.OPEN;
			if (prefittingToOpen)
			{
				TriggerJourneyStarted();
			}
		}
		public Maybe<JourneyData> GetStoredJourneyData ()
		{
			var offlineJourney = this.GetOfflineJourney();
			if (offlineJourney == null)
			{
				// With no cached journey, this returns an invalid Maybe that wraps no object.
				return new MaybeBuilder<JourneyData>().WithIsValid(false).Build();
			}
			var journeyData = JourneyData.FromOfflineJourney(offlineJourney);
			journeyData.IsFromLocalCache = true;
			var journeyDataIsValid = JourneyDataIsValid(journeyData);
			return new MaybeBuilder<JourneyData>().WithIsValid(journeyDataIsValid)
				.WithWrappedObject(journeyData).Build();
		}
	}
}
