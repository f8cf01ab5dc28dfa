/*
 * Data logging entry point that can be enabled or disabled. It processes single or batched data
 * packages and active program info, sends cached packages, returns the last ids per ear side, and
 * provides aggregated data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Models.DataLogging;

namespace GalneNix.Services
{
    public interface IDataLoggingService
    {
        bool IsDisabled { get; }
        void Enable ();
        void Disable();
        Task ProcessFitBitDataPackage (FitBitData dataPackage);
        Task ProcessFitBitDataCollection (IEnumerable<FitBitData> dataPackages);
        Task SendCachedFitBitDataPackages();
        Task <string> GetLastActiveProgramId (Foundation.Core.BusinessLayer.Configuration.EnumEarSide hearingDeviceSide);
        Task <string> GetLastFitBitDataId (Foundation.Core.BusinessLayer.Configuration.EnumEarSide hearingDeviceSide);
        Task ProcessActiveProgramInfoPackage (ActiveProgramData activeProgramData);
        Task<IEnumerable<AggregatedData>> GetAggregatedData();
    }
}
