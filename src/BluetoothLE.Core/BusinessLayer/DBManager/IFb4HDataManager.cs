/*
 * Contract for reading and saving the daily Fb4H calculation details and summaries, each found by
 * a date string. The save methods take an optional defaultItem flag and return an int.
 */
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;

namespace BluetoothLE.Core.BusinessLayer.DBManager
{
    /// <summary>
    /// The daily Fb4H records, found by their date string.
    /// </summary>
    public interface IFb4HDataManager
    {
        Fb4HCalculationDetails GetFb4HCalculationDetails(string date);

        Fb4HSummary GetFb4HSummary(string date);

        IList<Fb4HSummary> GetAllFb4HSummary();

        int SaveFb4HCalculationDetails(Fb4HCalculationDetails fb4HCalculationDetails, bool defaultItem = false);

        int SaveFb4HSummary(Fb4HSummary fb4HSummary, bool defaultItem = false);
    }
}
