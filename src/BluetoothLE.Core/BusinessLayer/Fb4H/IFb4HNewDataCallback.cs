using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Fb4H
{
    /// <summary>
    /// Implemented by the app: told when the stored Fb4H figures changed and when new packages arrived.
    /// </summary>
    public interface IFb4HNewDataCallback
    {
        /// <summary>
        /// The stored summaries changed; notifyUiAboutListeningEffort is true when the day's listening
        /// effort has just become available.
        /// </summary>
        void Fb4HDataUpdated(bool notifyUiAboutListeningEffort);

        void Fb4HDataUpdated(List<Fb4HPackage> fb4HPackages, EnumEarSide earSide);
    }
}
