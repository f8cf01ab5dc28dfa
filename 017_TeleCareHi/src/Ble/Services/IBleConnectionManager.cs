using System;
using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Ble.Services
{
    public interface IBleConnectionManager
    {
        void RegisterConnectionChanges();
        void UnRegisterConnectionChanges();
        void ReconnectHis();
        /// <summary>
        /// Raised for each side separately, carrying that side's state.
        /// </summary>
        event EventHandler<BleConnectionStateChangedArg> BleConnectionStateChanged;
    }
}
