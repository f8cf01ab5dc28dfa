/*
 * Declares per-device reads of the config file and the Fb4H records, plus registering and
 * unregistering for Fb4H notifications.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.DataStructures;

namespace BluetoothLE.Core.BusinessLayer.DataFetchingService
{
    public interface IDataFetchingService
    {
        Task<ConfigFile> ReadConfigFile(IDevice hiDevice);

        /// <summary>
        /// Returns a list, so one read can yield several Fb4HPackage records.
        /// </summary>
        Task<List<Fb4HPackage>> ReadFb4HData(IDevice hiDevice);

        Task<bool> RegisterFb4HNotification(IDevice hiDevice);

        Task UnregisterFb4HNotification(IDevice hiDevice);
    }
}
