/*
 * Persists journeys to the local "journey.json" file through the base data service. A null journey
 * and a journey whose status is JourneyStatus.None are refused; each is logged and skipped rather
 * than thrown.
 */
using System.Threading.Tasks;
using GalneNix.Models;
using GalneNix.Enums;
using Telravio.Core.Logging;

namespace GalneNix.Services
{
    public class JourneyLocalDataService : AbstractDataService<Journey>, IJourneyLocalDataService
    {
        public JourneyLocalDataService(ILocalDataStorageService localDataStorageService)
            : base(localDataStorageService)
        { }

        /// <summary>
        /// Empty override, so storing a journey sends no update message.
        /// </summary>
        protected override void SendUpdatedMessage()
        { }

        public override async Task StoreDataItemAsync(Journey journey)
        {
            if (journey == null)
            {
                Log.Error("Tried to write invalid journey (null)");
                return;
            }

            if (journey.JourneyStatus == JourneyStatus.None)
            {
                Log.Error("Tried to write non-backend-generated journey");
                return;
            }


            // Reached only for a non-null journey whose status is not None.
            await base.StoreDataItemAsync(journey);
        }

        protected override LocalStorageFileName LocalStorageFileName
        {
            get { return "journey.json"; }
        }
    }
}
