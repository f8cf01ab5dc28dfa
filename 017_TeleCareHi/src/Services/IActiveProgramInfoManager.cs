using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Services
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
        Task<Dictionary<EnumSide, ActiveProgramInfo>> ReadActiveProgramInfo();

        /// <summary>
        /// API to update active program
        /// </summary>
        void SaveActiveProgramInfo(
            Dictionary<EnumSide, ActiveProgramInfo> activeProgramInfos);

        /// <summary>
        /// Gets latest active program info
        /// </summary>
        Dictionary<EnumSide, ActiveProgramInfo> GetLatestActiveProgramInfo();

        /// <summary>
        /// Start active program info timer
        /// </summary>
        void StartActiveProgramInfoTimer();

        /// <summary>
        /// Registers for active program notifications from a single device.
        /// </summary>
        Task<bool> RegisterActiveProgramInfo(IDevice hi);

        void UnRegisterActiveProgramInfo(IDevice hi);

        /// <summary>
        /// Raised with the updated active program info.
        /// </summary>
        event EventHandler<ActiveProgramInfo> ActiveProgramInfoUpdate;
    }
}
