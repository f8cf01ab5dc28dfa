/*
 * Turns an 8-byte bonding answer into a BondedDevice: byte 0 is the handle, byte 1 the device type
 * and bytes 2 to 7 the address; a null or other-length array yields null.
 */
using System;
using BluetoothLE.Core.BusinessLayer.BondedDevices;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class TaltalinBondingServiceParser
    {
        public BondedDevice ParseBondedDevice(byte[] data)
        {
            if (data != null && data.Length == 8)
            {
                var bondedDevice = new BondedDevice();

                // Enum.Parse accepts any numeric string, so an undefined type byte still parses.
                bondedDevice.DeviceType = (EnumBondedDeviceType) Enum.Parse(typeof (EnumBondedDeviceType), data[1].ToString());
                bondedDevice.DeviceHandle = data[0];
                bondedDevice.DeviceAddress = new[] {data[2], data[3], data[4], data[5], data[6], data[7]};
                
                return bondedDevice;
            }

            return null;
        }
    }
}
