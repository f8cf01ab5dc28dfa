/*
 * Pairs with devices, optionally from a supplied list, and reports an EnumBlePairingStatus; Unpair
 * undoes the pairing asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using BluetoothLE.Core.BusinessLayer.Communication;

namespace BluetoothLE.Core.BusinessLayer.PairingManager
{
    public interface IBlePairingManager
    {
        Task<EnumBlePairingStatus> Pair(IList<IDevice> hiList = null);
        Task Unpair();
    }
}
