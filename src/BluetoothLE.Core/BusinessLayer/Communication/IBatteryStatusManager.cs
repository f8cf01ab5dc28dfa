using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    /// <summary>
    /// The results are keyed by side, and each value is an integer battery level.
    /// </summary>
    public interface IBatteryStatusManager
    {
        int InvalidBatteryLevel { get; }

        int LowBatteryThreshold { get; }

        /// <summary>
        /// Reads the Battery status from Left and Right Hi.
        /// </summary>
        /// <returns>Battery status of left and right hi <see cref="EnumEarSide"/></returns>
        Task<Dictionary<EnumEarSide, int>> ReadBatteryStatus();

        /// <summary>
        /// Registers to the notification of Battery service.
        /// </summary>
        Task<bool> RegisterBatteryStatus(IDevice hi);

        /// <summary>
        /// Unregister from the notification of Battery service.
        /// </summary>
        Task UnRegisterBatteryStatus(IDevice hi);

        Dictionary<EnumEarSide, int> GetLatestBatteryStatus();
    }
}
