/*
 * Abstract base for commands whose payload is two bytes, the bond request followed by the device
 * handle, and which record the aid's ear side.
 */
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    public abstract class BleBondedDeviceInfoCommand : BleCommand
    {
        protected BleBondedDeviceInfoCommand(byte BondRequestValue, byte DeviceTypeValue, EnumEarSide enumSide)
        {
            BondRequest = BondRequestValue;
            // The second argument is stored as DeviceHandle and sent as the second byte.
            DeviceHandle = DeviceTypeValue;
            HiSide = enumSide;
        }

        public byte BondRequest { get; set; }

        public byte DeviceHandle { get; set; }

        public override byte[] GetCommandString()
        {
            return new[]
            {
                BondRequest,DeviceHandle
            };
        }
    }
}
