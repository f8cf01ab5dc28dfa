/*
 * Hands each read and write of the daily Fb4H calculation details and summaries to the injected
 * repository, keyed by a date string. Only saving a summary does more: after the save it has the
 * repository check how many days are stored.
 */
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.DataAccessLayer;

namespace BluetoothLE.Core.BusinessLayer.DBManager
{
    /// <summary>
    /// Passes the Fb4H records to and from the repository. Saving a summary also trims the stored
    /// days to about 60, the oldest going first.
    /// </summary>
    public class Fb4HDataManager : IFb4HDataManager
    {
        private readonly IFb4HDataRepository _fb4HDataRepository;

        public Fb4HDataManager(IFb4HDataRepository fb4HDataRepository)
        {
            _fb4HDataRepository = fb4HDataRepository;
        }

        public Fb4HCalculationDetails GetFb4HCalculationDetails(string date)
        {
            return _fb4HDataRepository.GetFb4HCalculationDetails(date);
        }

        public Fb4HSummary GetFb4HSummary(string date)
        {
            return _fb4HDataRepository.GetFb4HSummary(date);
        }

        public IList<Fb4HSummary> GetAllFb4HSummary()
        {
            return _fb4HDataRepository.GetAllFb4HSummary();
        }

        /// <summary>
        /// Passes defaultItem through unchanged and returns the repository's result as it is.
        /// </summary>
        public int SaveFb4HCalculationDetails(Fb4HCalculationDetails fb4HCalculationDetails, bool defaultItem = false)
        {
            return _fb4HDataRepository.SaveFb4HCalculationDetails(fb4HCalculationDetails, defaultItem);
        }

        public int SaveFb4HSummary(Fb4HSummary fb4HSummary, bool defaultItem = false)
        {
            var result = _fb4HDataRepository.SaveFb4HSummary(fb4HSummary, defaultItem);
            // Runs after the save, so the day just written is included in the count. It is skipped
            // if the save throws.
            _fb4HDataRepository.CheckFb4HDaysCount();
            // Returns the save's result; the day-count check does not change it.
            return result;
        }
    }
}
