/*
 * Reports whether the device's location settings fit a balanced-power location request by raising
 * LocationStatusResultEventHandler with the mapped status and the raw result. It builds the Play
 * services client once, connects it if needed, then awaits the settings check. Because the method
 * is async void, the caller gets the answer only through the event, which may fire on a later
 * callback. Any exception is logged, and the event is then not raised for that call.
 */
using System;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using BluetoothLE.Droid.ApplicationLayer.Uitilities;
using AndroidApplication = Android.App.Application;

namespace BluetoothLE.Droid.ApplicationLayer.Manager
{
    /// <summary>
    /// Asks Google Play services' settings API whether the location settings fit a balanced-power location request,
    /// and reports it: satisfied (Success), resolvable by the user through the system dialog (ResolutionRequired), not
    /// changeable here (Off), or not known yet (Inadequate: the caller asks again).
    /// </summary>
    public class GoogleLocationApiClientManager : IGoogleLocationApiClientManager
    {
        /// <summary>
        /// Created on the first call and kept, so later calls reuse one client instead of building
        /// a new one each time.
        /// </summary>
        private GoogleApiClient _googleApiClient;

        public event EventHandler<CustomEventArguments> LocationStatusResultEventHandler;

        public async void ConnectToLocationStatusApi()
        {
            try
            {
                if (_googleApiClient == null)
                {
                    _googleApiClient = new GoogleApiClient.Builder(AndroidApplication.Context).AddApi(LocationServices.API).Build();
                }
                // Connect only when not already connected, so a repeated call does not start a
                // second connection on the same client.
                if (!_googleApiClient.IsConnected)
                {
                    _googleApiClient.Connect();
                }

                var locationRequest = LocationRequest.Create().SetPriority(LocationRequest.PriorityBalancedPowerAccuracy);
                var settingsRequest = new LocationSettingsRequest.Builder().AddLocationRequest(locationRequest).SetAlwaysShow(true).Build();
                var result = await LocationServices.SettingsApi.CheckLocationSettingsAsync(_googleApiClient, settingsRequest);

                LocationStatus status;
                switch (result.Status.StatusCode)
                {
                    case LocationSettingsStatusCodes.Success:
                        status = LocationStatus.LocationSettingsStatusSuccess;
                        break;
                    case LocationSettingsStatusCodes.ResolutionRequired:
                        status = LocationStatus.LocationSettingsStatusResolutionRequired;
                        break;
                    case LocationSettingsStatusCodes.SettingsChangeUnavailable:
                        status = LocationStatus.Off;
                        break;
                    // Any other status code falls here, so callers treat it as not known yet and
                    // may ask again.
                    default:
                        status = LocationStatus.LocationSettingsStatusInadequate;
                        break;
                }
                LocationStatusResultEventHandler?.Invoke(this, new CustomEventArguments(status, result));
            }
            catch (Exception exception)
            {
                // An async void method has no caller to receive an exception, so it is logged here
                // rather than rethrown.
                Telravio.Core.Logging.Log.Exception(exception);
            }
        }
    }
}
