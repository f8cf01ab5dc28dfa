using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;

namespace BluetoothLE.Core.DataAccessLayer
{
    /// <summary>
    /// Storage of the daily Fb4H records, one of each kind a date.
    /// </summary>
    public interface IFb4HDataRepository
    {
        /// <summary>
        /// With defaultItem true an existing record of the date is kept. Returns the number of rows written.
        /// </summary>
        int SaveFb4HCalculationDetails(Fb4HCalculationDetails fb4HCalculationDetails, bool defaultItem = false);

        int SaveFb4HSummary(Fb4HSummary fb4HSummary, bool defaultItem = false);

        Fb4HCalculationDetails GetFb4HCalculationDetails(string date);

        Fb4HSummary GetFb4HSummary(string date);

        IList<Fb4HSummary> GetAllFb4HSummary();

        /// <summary>
        /// Drops the oldest day once more than 60 days are stored.
        /// </summary>
        void CheckFb4HDaysCount();

        int DeleteAllFb4HCalculationDetails();

        int DeleteAllFb4HSummary();

        IList<VoiceActivityWeek> GetVoiceActivityWeeks();
    }
}
