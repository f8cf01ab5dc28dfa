using System.Collections.Generic;
using TeleCare.Hi.Ble.Models;

namespace TeleCare.Hi.Ble.Services
{
    public interface IBondedDeviceProcessor
    {
        /// <summary>
        /// Returns the merged list with the single device folded into it.
        /// </summary>
        List<BondedDevice> MergeBondedDeviceList(List<BondedDevice> bondedDevicesList, BondedDevice bondedDevice);
    }
}
