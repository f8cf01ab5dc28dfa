using System;
using System.Collections.Generic;
using Foundation.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DataStructures;

namespace GalneNix
{
    public class Fb4HNewDataCallbackHandler : IFb4HNewDataCallbackHandler
    {
        /// <summary>
        /// Will call after any usage data is received e.g. battery status data. This is called because view model needs to
        /// update the usage data and sync of battery status data to the server in this case
        /// </summary>
        public event EventHandler<bool> FitBitDataUpdate;
        public event EventHandler<Fb4HEventArgs> FitBitPacketUpdate;
     
        public void FitBitDataReceived(bool notifyUiAboutListeningEffort)
        {
            // With no subscribers the data is dropped.
            if(FitBitDataUpdate == null)
                return;

            FitBitDataUpdate(this,notifyUiAboutListeningEffort);
        }

        public void FitBitPacketReceived(List<Fb4HPackage> fitbitPackage, EnumEarSide earSide)
        {
            if (FitBitPacketUpdate == null)
                return;

            // A new Id tags each packet batch so subscribers can tell deliveries apart.
            var fitBitData = new Fb4HEventArgs {packages = fitbitPackage,Id = Guid.NewGuid(), earSide = earSide};
            FitBitPacketUpdate(this, fitBitData);
        }
    }
}
