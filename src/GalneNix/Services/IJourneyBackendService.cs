namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Models;

    /// <summary>
    /// Fetches the user journey from the backend only, without any local cache.
    /// </summary>
    public interface IJourneyBackendService
    {
        /// <summary>
        /// Gets the Journey from the backend.
        /// </summary>
        /// <returns>
        /// Journey instance wrapped in a task
        /// </returns>
        Task<Journey> GetJourney();
    }
}
