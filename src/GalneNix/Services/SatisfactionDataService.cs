/*
 * Works out today's SatisfactionData from interaction records and tells listeners when the daily
 * satisfaction is rated. GetCurrentSatisfactionAsync reads the local cache first and fetches from
 * the backend only when online with an empty cache, while GetOnlineSatisfactionAsync always
 * fetches. Both write the fetched result back to the cache after deriving the data. Both paths use
 * HandleGetInteractionsForOnlineConnectivity, which picks the latest satisfaction interaction
 * dated today and, when it finds one, records through the meta data service that a rating exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Utils;
using GalneNix.Builder;
using GalneNix.Exceptions;
using GalneNix.Models;
using GalneNix.Models.Navigation;

namespace GalneNix.Services
{
    /// <summary>
    /// Works out today's satisfaction from interactions. It prefers the cache, fetches online only
    /// when nothing is cached, and writes fetched data back to the cache.
    /// </summary>
    public class SatisfactionDataService : ISatisfactionDataService
    {
        #region Public events

        /// <summary>
        /// Raised by RateDailySatisfaction with the caller's arguments passed through unchanged.
        /// </summary>
        public event EventHandler<QuestionNavigationArgs> OnDailySatisfactionRated;

        #endregion

        #region Private members

        private readonly IInteractionLocalDataService _interactionLocalDataService;
        private readonly IInteractionsBackendService _interactionsBackendService;
        private readonly IAppConnectivityService _connectivityService;
        private readonly SatisfactionMetaDataService _satisfactionMetaDataService;

        #endregion

        public SatisfactionDataService(IInteractionLocalDataService interactionLocalDataService, 
            IInteractionsBackendService interactionsBackendService, 
            IAppConnectivityService connectivityService,
            SatisfactionMetaDataService satisfactionMetaDataService)
        {
            _satisfactionMetaDataService = satisfactionMetaDataService;
            _connectivityService = connectivityService;
            _interactionsBackendService = interactionsBackendService;
            _interactionLocalDataService = interactionLocalDataService;
        }

        #region Public Methods

        public async Task<SatisfactionData> GetCurrentSatisfactionAsync()
        {
            var isOnline = _connectivityService.IsOnline;
            var cachedInteractions = _interactionLocalDataService.DataItem;
            // A cached Interactions object with no satisfaction entries still counts as present,
            // so it also blocks the online fetch.
            var hasCachedInteractions = cachedInteractions != null;

            // A cached value wins even when online. When offline with no cache, null is passed on
            // and the default data comes back.
            if (isOnline && !hasCachedInteractions)
            {
                var onlineRetrievedInteractions = await _interactionsBackendService.GetInteractions();
                // The data is derived before the cache write, so an exception thrown during
                // derivation skips caching for this fetch.
                var onlineRetrievedSatisfactionData = HandleGetInteractionsForOnlineConnectivity(onlineRetrievedInteractions);
                // Caches even a null fetch result.
                await HandleInteractionDataToBeCached(onlineRetrievedInteractions);
                return onlineRetrievedSatisfactionData;
            }
            var interactions = cachedInteractions;
            return HandleGetInteractionsForOnlineConnectivity(interactions);
        }

        /// <summary>
        /// Ignores connectivity and the cache, and overwrites the cache with whatever the fetch
        /// returns.
        /// </summary>
        public async Task<SatisfactionData> GetOnlineSatisfactionAsync()
        {
            var onlineRetrievedInteractions = await _interactionsBackendService.GetInteractions();
            var onlineRetrievedSatisfactionData = HandleGetInteractionsForOnlineConnectivity(onlineRetrievedInteractions);
            await HandleInteractionDataToBeCached(onlineRetrievedInteractions);
            return onlineRetrievedSatisfactionData;
        }


        public void RateDailySatisfaction(QuestionNavigationArgs questionOptions)
        {
            // With no subscribers the call does nothing.
            if (OnDailySatisfactionRated == null)
            {
                return;
            }

            OnDailySatisfactionRated(this, questionOptions);
        }

        #endregion
        #region Private Methods

        private async Task HandleInteractionDataToBeCached(Interactions interactions)
        {
            // The constructor does not check its arguments, so a missing local data service is
            // caught here instead and only logged.
            if (_interactionLocalDataService == null)
            {
                Log.Error("Dependency not set");
                return;
            }

            await _interactionLocalDataService.StoreDataItemAsync(interactions);
        }

        #endregion

        #region Private methods

        
        private SatisfactionData HandleGetInteractionsForOnlineConnectivity(Interactions interactions)
        {
            if (interactions == null)
            {
                return CreateDefaultSatisfactionDataBuilder();
            }

            var satisfactionInteractions = interactions.SatisfactionInteractions;

            if (satisfactionInteractions == null)
            {
                return CreateDefaultSatisfactionDataBuilder();
            }
        
				// DateTime.Today is the local date at midnight. It is read once so that every
				// interaction is compared against the same day.
				DateTime dateTimeOfToday = DateTime.Today;
			// Keeps only interactions whose CreateDate falls on the local date of today.
			var dailySatisfactions = satisfactionInteractions.Where(satisfaction => {
					return DateUtils.AreEqualInUSCulture(satisfaction.CreateDate, dateTimeOfToday);
				}).ToList();

			// Max throws on an empty sequence, so a day without satisfaction entries raises an
			// exception here instead of reaching the null check below.
			var latestSatisfactionCreatedDateTime = dailySatisfactions.Max(satisfaction => satisfaction.CreateDate);
			// Picks the entry whose CreateDate equals that maximum. For example, with entries at
			// 09:00 and 14:30 today, Max gives 14:30 and that entry is returned. On a tie, the
			// first one in list order wins.
			var satisfactionInteraction = dailySatisfactions.FirstOrDefault(satisfaction => satisfaction.CreateDate == latestSatisfactionCreatedDateTime);

            if (satisfactionInteraction == null)
            {
                Log.Message("Found no satisfaction for today");
                return CreateDefaultSatisfactionDataBuilder();
            }

            // Records that a rating exists for today before the data is returned.
            _satisfactionMetaDataService.StoreLastSatisfactionRate();

            // The chosen interaction is mapped to the returned data by
            // SatisfactionData.FromSatisfactionInteraction.
            return SatisfactionData.FromSatisfactionInteraction(satisfactionInteraction);
        }

        /// <summary>
        /// A builder with nothing set produces the default data. It is returned for a null fetch, a
        /// missing satisfaction list and a day with no rating found.
        /// </summary>
        private static SatisfactionData CreateDefaultSatisfactionDataBuilder()
        {
            return new SatisfactionDataBuilder().Build();
        }

        #endregion
    }
}
