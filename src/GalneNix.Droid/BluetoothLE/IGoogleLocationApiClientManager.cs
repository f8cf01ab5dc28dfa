using System;
using Android.Gms.Location;
using BluetoothLE.Droid.ApplicationLayer.Uitilities;

namespace BluetoothLE.Droid.ApplicationLayer.Manager
{
    /// <summary>
    /// What the location settings allow for a Bluetooth LE scan (Android scans only with location on).
    /// LocationSettingsResult carries the resolution for LocationSettingsStatusResolutionRequired.
    /// </summary>
    public class CustomEventArguments : EventArgs
    {
        public CustomEventArguments(LocationStatus locationStatus, LocationSettingsResult locationSettingsResult)
        {
            LocationStatus = locationStatus;
            LocationSettingsResult = locationSettingsResult;
        }

        public LocationStatus LocationStatus { get; }

        public LocationSettingsResult LocationSettingsResult { get; }
    }

    public interface IGoogleLocationApiClientManager
    {
        /// <summary>
        /// Raised once for each ConnectToLocationStatusApi call, with the state of the location settings.
        /// </summary>
        event EventHandler<CustomEventArguments> LocationStatusResultEventHandler;

        void ConnectToLocationStatusApi();
    }
}
