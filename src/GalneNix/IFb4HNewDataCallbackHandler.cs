/*
 * Contract for receiving new data. One method takes a flag on whether to notify the UI about
 * listening effort, the other takes package lists per ear side, and each has a matching event.
 */
using System;
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Configuration;

namespace GalneNix
{
    public interface IFb4HNewDataCallbackHandler
    {
        event EventHandler<bool> FitBitDataUpdate;

        event EventHandler<Fb4HEventArgs> FitBitPacketUpdate;

        void FitBitDataReceived(bool notifyUiAboutListeningEffort);

        void FitBitPacketReceived(List<Fb4HPackage> fitbitPackage, EnumEarSide earSide);
    }
}
