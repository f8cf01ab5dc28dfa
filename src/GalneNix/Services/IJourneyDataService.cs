/*
 * Provides journey data in three ways: combined, online only, or from storage. It also gives an
 * offline Journey, and Maybe marks values that may be absent.
 */
namespace GalneNix.Services
{
    using System;
    using System.Threading.Tasks;
    using Telravio.Core.Patterns;
    using Models;

    /// <summary>
    /// Listeners use JourneyStarted for the start of a journey and JourneyDataChanged for a
    /// finished retrieval.
    /// </summary>
    public interface IJourneyDataService
    {
        /// <summary>
        /// Occurs when the retrieval of the user journey is finished.
        /// </summary>
        event EventHandler<Journey> JourneyDataChanged;

        event EventHandler JourneyStarted;

        Task<Maybe<JourneyData>> GetJourneyDataAsync();

        Task<JourneyData> GetJourneyDataOnlineAsync();

        Task<Journey> GetJourneyOnlineAsync();

        /// <summary>
        /// This call is synchronous and returns Maybe, so callers handle missing stored data
        /// without awaiting.
        /// </summary>
        Maybe<JourneyData> GetStoredJourneyData();

        Journey GetOfflineJourney();

        void TriggerJourneyStarted();
    }
}
