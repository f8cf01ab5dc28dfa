using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Ble.Services
{
    /// <summary>
    /// The results are keyed by side, and each value is an integer battery level.
    /// </summary>
    public interface IBatteryStatusManager
    {
        /// <summary>
        /// Reads the Battery status from Left and Right Hi.
        /// </summary>
        /// <returns>Battery status of left and right hi <see cref="EnumSide"/></returns>
        Task<Dictionary<EnumSide, int>> ReadBatteryStatus();

        /// <summary>
        /// Registers to the notification of Battery service.
        /// </summary>
        Task<bool> RegisterBatteryStatus(IDevice hi);

        /// <summary>
        /// Unregister from the notification of Battery service.
        /// </summary>
        void UnRegisterBatteryStatus(IDevice hi);
    }
}
