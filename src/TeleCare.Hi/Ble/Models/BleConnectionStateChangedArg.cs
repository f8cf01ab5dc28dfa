/*
 * Carries a connection state and the aid side it applies to, both fixed once constructed.
 */
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Ble.Models
{

    public struct BleConnectionStateChangedArg
    {
        public EnumBleConnectionState Status { get; private set; }
        public EnumSide HiDeviceSide { get;private set; }

        /// <summary>
        /// Chaining to this() zeroes every field before the auto-properties are assigned.
        /// </summary>
        public BleConnectionStateChangedArg(EnumBleConnectionState status, EnumSide hiDeviceSide) : this()
        {
            this.Status = status;
            this.HiDeviceSide = hiDeviceSide;
        }
    }
}
