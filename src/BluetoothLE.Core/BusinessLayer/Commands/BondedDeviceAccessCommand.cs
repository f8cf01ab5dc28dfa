/*
 * Builds the write to the bonding service's access characteristic, aimed at the given ear side: a
 * two-byte payload of bond request, then device handle.
 */
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    public class BondedDeviceAccessCommand : BleCommand
    {
        private readonly byte _bondRequest;
        private readonly byte _deviceHandle;

        public BondedDeviceAccessCommand(byte bondRequest, byte deviceHandle, EnumEarSide hiSide) : base(hiSide)
        {
            _bondRequest = bondRequest;
            _deviceHandle = deviceHandle;
            // These must match Services.TaltalinBonding and
            // TaltalinBondingService.BondedDeviceInfoAccessCommand.
            ServiceUuid = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
            CharacteristicUuid = "6EFAB52E-3002-4764-9430-016CEF4DFC87";
            Operation = EnumBleOperation.Write;
        }

        public override byte[] GetCommandString()
        {
            // Byte order matters: the bond request goes first and the handle second, so arguments
            // (1, 5) produce {1, 5}.
            return new[] {_bondRequest, _deviceHandle};
        }
    }
}
