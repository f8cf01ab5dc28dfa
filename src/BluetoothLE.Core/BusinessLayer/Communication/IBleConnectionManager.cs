/*
 * Declares registering for connection changes, removing that registration, and reconnecting the
 * hearing instruments.
 */
using System.Collections.Generic;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public interface IBleConnectionManager
    {
        /// <summary>
        /// Both parameters are optional, so a bare call passes a null device list and false.
        /// </summary>
        void RegisterConnectionChanges(IList<IDevice> connectedHis = null, bool isRegistrationRequired = false);
        void UnRegisterConnectionChanges();
        void ReconnectHis();
    }
}
