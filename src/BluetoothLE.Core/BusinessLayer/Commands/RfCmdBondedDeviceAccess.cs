/*
 * Builds the bonded-device access command on the inherited two-byte serialisation from
 * BleBondedDeviceInfoCommand, adding the bonding service and characteristic UUIDs and a write
 * operation.
 */
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Repeats the base assignments and then sets the same target as BondedDeviceAccessCommand.
    /// </summary>
    public class RfCmdBondedDeviceAccess : BleBondedDeviceInfoCommand
    {
        public RfCmdBondedDeviceAccess(byte bondRequest, byte deviceHandle,EnumEarSide enumSide) : base(bondRequest, deviceHandle, enumSide)
        {
            HiSide = enumSide;
            BondRequest = bondRequest;
            DeviceHandle = deviceHandle;
            // These are the same UUID strings as in BondedDeviceAccessCommand, so both command
            // types write to one characteristic and must be changed together.
            ServiceUuid = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
            CharacteristicUuid = "6EFAB52E-3002-4764-9430-016CEF4DFC87";
            Operation = EnumBleOperation.Write;
        }
    }
}
