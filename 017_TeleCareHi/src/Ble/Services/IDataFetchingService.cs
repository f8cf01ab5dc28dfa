using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Patterns;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Ble.Models;

namespace TeleCare.Hi.Ble.Services
{
    public interface IDataFetchingService
    {
        /// <summary>
        /// The result is wrapped in Maybe so that a read with no data can be told apart from an
        /// empty list.
        /// </summary>
        Task< Maybe<List<Fb4HPackage>>> ReadFb4HData(IDevice hiDevice);

        Task<bool> RegisterFb4HNotification(IDevice hiDevice);

        Task UnregisterFb4HNotification(IDevice hiDevice);
    }
}
