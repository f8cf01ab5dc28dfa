using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
    public interface IBlePairingManager
    {
        /// <summary>
        /// A null list leaves the choice of instruments to the implementation.
        /// </summary>
        Task<EnumBlePairingStatus> Pair(IList<IDevice> hiList = null);
        /// <summary>
        /// Android variant; the list of instruments is required here.
        /// </summary>
        Task<EnumBlePairingStatus> PairAndroid(IList<IDevice> hiList);
        void Unpair();
        PairedHis PairedHis { get; }
    }
}
