using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    /// <summary>
    ///     The interface for ActiveProgramInfo Manager
    /// </summary>
    public interface IActiveProgramInfoManager
    {
        /// <summary>
        ///     API to read the Active Program Info.
        /// </summary>
        /// <returns>Fetched Active Program Info Values</returns>
        Task<Dictionary<EnumEarSide, ActiveProgramInfo>> ReadActiveProgramInfo();

        /// <summary>
        /// API to update active program
        /// </summary>
        void SaveActiveProgramInfo(
            Dictionary<EnumEarSide, ActiveProgramInfo> activeProgramInfos);

        /// <summary>
        /// Gets latest active program info
        /// </summary>
        Dictionary<EnumEarSide, ActiveProgramInfo> GetLatestActiveProgramInfo();

        /// <summary>
        /// Start active program info timer
        /// </summary>
        void StartActiveProgramInfoTimer();

        /// <summary>
        /// Registers for active program notifications from a single device.
        /// </summary>
        Task<bool> RegisterActiveProgramInfo(IDevice hi);

        Task UnRegisterActiveProgramInfo(IDevice hi);
    }
}
