/*
 * Posts active program and logged data to the backend, singly or as collections, and fetches
 * aggregated data. The post methods return void, so callers cannot await them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Models.DataLogging;

namespace GalneNix.Services
{
    public interface IDataLoggingBackendService
    {
        void PostActiveProgram(ActiveProgramData activeProgramInfo);

        void PostFitbitData (FitBitData fitBitData);

        void PostFitbitDataCollection(IEnumerable<FitBitData> fitbitDataCollection);

        void PostActiveProgramCollection (IEnumerable<ActiveProgramData> activeProgramCollection);

        Task<List<AggregatedData>> GetAggregatedData();
    }
}
