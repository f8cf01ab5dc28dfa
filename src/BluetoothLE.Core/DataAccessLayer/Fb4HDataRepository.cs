using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using BluetoothLE.Core.DataLayer;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.DataAccessLayer
    {
    /*
     * Repository to access Fb4hData of Tinnitus programme from database. Required repository destination/type is passed
     * to the respective aggregated class, using 'dependency injection', at runtime.
     */

    /// <summary>
    /// Repository class to perform Tinnitus FB4H specific operations
    /// </summary>
    public class Fb4HDataRepository : IFb4HDataRepository
        {
        /// <summary>
        /// Shared connection; the same one also implements the device-information repository.
        /// </summary>
        private readonly BleDataBase _database;
        private Fb4HUtils _fb4hUtils;

        /// <summary>
        /// Constructor for Fb4hData repository.
        /// </summary>
        public Fb4HDataRepository(BleDataBase database, Fb4HUtils fb4hUtils)
            {
            _database = database;
            _fb4hUtils = fb4hUtils;
            }

        #region IFb4HDataRepository members

        /// <summary>
        /// Saves fb4h Calculation Details of device into database
        /// </summary>
        /// <param name="fb4HCalculationDetails"></param>
        /// <returns></returns>
        public int SaveFb4HCalculationDetails(Fb4HCalculationDetails fb4HCalculationDetails, bool defaultItem = false)
            {
            // defaultItem is forwarded only when true. For a date that already exists, a default
            // save leaves the stored row as it is.
            return defaultItem
                ? _database.SaveFb4HCalculationDetails(fb4HCalculationDetails, defaultItem)
                : _database.SaveFb4HCalculationDetails(fb4HCalculationDetails);
            }

        /// <summary>
        /// Saves fb4h summary of device into database
        /// </summary>
        /// <param name="fb4HSummary"></param>
        /// <returns></returns>
        public int SaveFb4HSummary(Fb4HSummary fb4HSummary, bool defaultItem = false)
            {
            return defaultItem
                ? _database.SaveFb4HSummary(fb4HSummary, defaultItem)
                : _database.SaveFb4HSummary(fb4HSummary);
            }

        /// <summary>
        /// Gets fb4h Calculation Details of device from database
        /// </summary>
        /// <param name="date"></param>
        /// <returns>Fb4HCalculationDetails</returns>
        public Fb4HCalculationDetails GetFb4HCalculationDetails(string date)
            {
            // Returns null when no row has this exact date string.
            return _database.GetFb4HCalculationDetails(date);
            }

        /// <summary>
        /// Gets fb4h summary of device from database
        /// </summary>
        /// <param name="date"></param>
        /// <returns>FB4HSummary</returns>
        public Fb4HSummary GetFb4HSummary(string date)
            {
            return _database.GetFb4HSummary(date);
            }

        /// <summary>
        /// Returns entire list of Fb4HSummaries
        /// </summary>
        /// <returns>IList(Fb4HSummary)</returns>
        public IList<Fb4HSummary> GetAllFb4HSummary()
            {
            return _database.GetAllFb4HSummary();
            }

        /// <summary>
        /// Delete Fb4H details of 60 days or more
        /// </summary>
        public void CheckFb4HDaysCount()
            {
            // Trims at most one oldest-by-table-order day per call, and only after the count
            // passes 60.
            _database.CheckFb4HDaysCount();
            }

        /// <summary>
        /// Deletes all Fb4H Calculation Details
        /// </summary>
        /// <returns></returns>
        public int DeleteAllFb4HCalculationDetails()
            {
            return _database.DeleteAllFb4HCalculationDetails();
            }

        /// <summary>
        /// Deletes all Fb4H Summaries
        /// </summary>
        /// <returns></returns>
        public int DeleteAllFb4HSummary()
            {
            return _database.DeleteAllFb4HSummary();
            }

        /// <summary>
        /// Returns weekly VoiceActivity. 
        /// </summary>
        /// <returns>IList (VoiceActivityWeek)</returns>
        public IList<VoiceActivityWeek> GetVoiceActivityWeeks()
            {
            // Weekly voice activity is not stored; it is computed each time from all saved
            // summaries, so it reflects whatever days remain after trimming.
            var fb4hSummaryList = GetAllFb4HSummary();
            return _fb4hUtils.GetVoiceActivityWeeks(fb4hSummaryList);
            }
        #endregion
        }
    }
