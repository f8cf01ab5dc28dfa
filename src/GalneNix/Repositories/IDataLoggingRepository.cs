/*
 * Local store for logged data packages, active program records and aggregated data. Per the method
 * names, reads return every entry except the first and cleanup removes every entry except the
 * last. The last stored id of packages and program records can be read for each ear side; single
 * packages and whole collections can both be stored.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Models.DataLogging;

namespace GalneNix.Repositories
{
    public interface IDataLoggingRepository
    {
        void StoreFitBitDataPackage(FitBitData package);

        void StoreFitBitDataPackageCollection(IEnumerable<FitBitData> packages);

        Task<IEnumerable<FitBitData>> GetAllFitBitDataExceptFirst();

        void RemoveAllFitBitDataExceptLast();

        void StoreActiveProgramInfo(ActiveProgramData activeProgramData);

        Task<IEnumerable<ActiveProgramData>> GetAllAciveProgramInfoExceptFirst();

        void RemoveAllActiveProgramINfoExceptLast();

        Task<string> GetLastActiveProgramInfoId(EnumEarSide hearingDeviceSide);

        Task<string> GetLastFitBitDataId(EnumEarSide hearingDeviceSide);

        void StoreAggregatedData(List<AggregatedData> data);

        Task<IEnumerable<AggregatedData>> GetAggregatedData();

    }
}
