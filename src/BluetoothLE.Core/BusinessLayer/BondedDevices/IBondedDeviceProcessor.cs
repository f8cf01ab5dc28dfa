/*
 * Contract for merging one bonded device into an existing list and returning the resulting list.
 */
using System.Collections.Generic;

namespace BluetoothLE.Core.BusinessLayer.BondedDevices
{
    public interface IBondedDeviceProcessor
    {
        List<BondedDevice> MergeBondedDeviceList(List<BondedDevice> bondedDevicesList, BondedDevice bondedDevice);
    }
}
