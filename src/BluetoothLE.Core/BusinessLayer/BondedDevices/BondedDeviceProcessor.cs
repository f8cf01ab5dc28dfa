/*
 * Adds a bonded device to a list only when no entry already has an equal address, comparing
 * addresses byte by byte. The list passed in is changed in place and the same list is returned.
 */
using System.Collections.Generic;

namespace BluetoothLE.Core.BusinessLayer.BondedDevices
{
    public class BondedDeviceProcessor : IBondedDeviceProcessor
    {
        public List<BondedDevice> MergeBondedDeviceList(List<BondedDevice> bondedDevicesList, BondedDevice bondedDevice)
        {
            if (bondedDevicesList.Count == 0)
            {
                bondedDevicesList.Add(bondedDevice);
            }
            else
            {
                bool newDevice = true;

                foreach (var device in bondedDevicesList)
                {
                    if (CompareDeviceAddress(device.DeviceAddress, bondedDevice.DeviceAddress))
                    {
                        newDevice = false;
                    }
                }
                if (newDevice)
                {
                   bondedDevicesList.Add(bondedDevice);
                }
            }


            return bondedDevicesList;
        }

        /// <summary>
        /// Returns true unless some byte differs within address1's length, so address2 must be at
        /// least that long. Two empty addresses count as equal, and so do {1,2} and {1,2,9}.
        /// </summary>
        public bool CompareDeviceAddress(byte[] address1, byte[] address2)
        {
            bool result = true;

            for (int i = 0; i < address1.Length; i++)
            {
                if (address1[i] != address2[i])
                {
                    result = false;
                }
            }
            return result;
        }
    }
}
