/*
 * Contract for the store of connected hearing aids: setup from operating-system devices, lookup
 * and signal strength by side, reconnecting, ending the fitting session, shutdown and the last
 * connection error.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
    public interface IHearingAidDataStore
    {
        Task<bool> InitWithOperatingSystemDevices(CloudProgrammerOptions options);
        IHearingAid GetSpecificSide(Side side);
        Task<bool> CleanupAndShutdown();
        Task<int> GetRssiOfConnectedDevice(Side side);
        /// <summary>
        /// Publicly settable, so callers can replace the whole list.
        /// </summary>
        List<IHearingAid> ListOfConnectedDevices { get; set; }
        Task<bool> ReestablishConnection();
        CloudProErrorCode CloudProHiConnectionError { get; }
        Task EndFittingSession();
    }
}
