/*
 * Pairs three receive methods with three events: active program info, bonded-device info as a
 * bool, and volume as an int. Only the active-program method is passed its data.
 */
using System;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;

namespace GalneNix.ApplicationLayer.BluetoothLE
{
    public interface IBleNotificationCallbackHandler
    {
        event EventHandler<ActiveProgramInfo> ActiveProgramInfoUpdate;

        event EventHandler<bool> BondedDeviceInfoUpdated;

        event EventHandler<int> ObleVolumeInfoUpdated;

        void ActiveProgramInfoReceived(ActiveProgramInfo activeProgramInfo);

        void BondedDeviceInfoRecieved();

        void ObleVolumeNotificationRecieved();
    }
}
