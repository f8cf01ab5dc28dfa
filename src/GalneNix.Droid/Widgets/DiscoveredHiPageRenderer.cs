/*
 * Drives the Android side of a Bluetooth device discovery page. It checks runtime permissions and
 * makes sure location settings and the Bluetooth adapter are on, then either marks the page ready
 * to scan or runs the page's pair command. The chain runs from RequestPermissions through
 * GetLocationStatus and OnLocationResult to TurnOnBlutooth. The static OnPermissionResultStatic
 * and OnActivityResultStatic take the results of the dialogs this opens and forward them to the
 * most recently constructed renderer held in _instance. The isPairing flag, set by the scan or
 * pair button, decides where the chain resumes, and each button resets the counters that cap how
 * often a cancelled location or Bluetooth request is retried.
 */
using System;
using System.Collections.Generic;
using GalneNix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android;
using Android.OS;
using Android.Support.V4.Content;
using Android.Runtime;
using Android.Content.PM;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Droid.ApplicationLayer.Manager;
using Android.App;
using BluetoothLE.Droid.ApplicationLayer.Uitilities;
using Android.Content;
using Android.Support.V4.App;
using System.Threading;

namespace GalneNix.Droid.Widgets
{
    public class DiscoveredHiPageRenderer : PageRenderer
    {
        /// <summary>
        /// Request codes tell the permission request apart from the location settings dialog (2)
        /// and the Bluetooth enable request (3) when results come back.
        /// </summary>
        const int REQUEST_CODE = 1;
        const int LOCATION_REQUEST_CODE = 2;
        const int BLE_REQUEST_CODE = 3;
        /// <summary>
        /// Each denial counter stops the retries once it reaches 3.
        /// </summary>
        const int MAX_BLE_LOCATION_REQUEST_COUNT = 3;
        private int _locationRequestDeniedCount;
        private int _bleRequestDeniedCount;
        private const int WAITAFTERBLUETOOTHTURNEDON = 500;

        /// <summary>
        /// Set in the constructor so the static result hooks reach the renderer created last.
        /// </summary>
        private static DiscoveredHiPageRenderer _instance;

        DiscoveredHiPage _discoverHiPage;
        private IGoogleLocationApiClientManager _googleLocationApiClientManager;
        private IBleAdapter _bleAdapter;
        private bool isPairing = false;
        private Button pairButton;
        public DiscoveredHiPageRenderer(): base()
        {
            _instance = this;
            _googleLocationApiClientManager = App.Locator.Resolve<IGoogleLocationApiClientManager>();
            _bleAdapter = App.Locator.Resolve<IBleAdapter>();
            _locationRequestDeniedCount = 0;
            _bleRequestDeniedCount = 0;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);
            base.OnElementChanged(e);

            // Wiring happens only when a page is first attached, not when it is replaced or
            // removed.
            if(e.OldElement != null || e.NewElement == null)
            {
                return;
            }

            _discoverHiPage = e.NewElement as DiscoveredHiPage;

            Button scanButton = _discoverHiPage.FindByName<Button>("scanButton");
            scanButton.Clicked += ScanButton_Clicked;

            pairButton = _discoverHiPage.FindByName<Button>("pairButton");
            pairButton.Clicked += PairButton_Clicked;

            // Runtime permission requests exist only from Android 6.0 (API 23). Earlier versions
            // grant permissions at install, so they go straight to the location check.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                this.RequestPermissions();
            }
            else
            {
                GetLocationStatus();
            }
        }

        private void RequestPermissions()
        {
            List<string> requestPermissions = new List<string>();

            // Only permissions that are still denied are requested; if none are, the flow moves on
            // to the location check at once.
            if (ContextCompat.CheckSelfPermission((Context)(Activity)Xamarin.Forms.Forms.Context, (string)Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Denied)
            {
                requestPermissions.Add(Manifest.Permission.AccessCoarseLocation);
            }

            if (ContextCompat.CheckSelfPermission((Context)(Activity)(Forms.Context), Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Denied)
            {
                requestPermissions.Add(Manifest.Permission.WriteExternalStorage);
            }

            if (requestPermissions.Count > 0)
            {
                ActivityCompat.RequestPermissions((Activity)(Forms.Context), requestPermissions.ToArray(), REQUEST_CODE);
            }
            else
            {
                GetLocationStatus();
            }
        }

        public static void OnPermissionResultStatic(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            _instance.OnPermissionResult(requestCode,  permissions, grantResults);
        }

        public void OnPermissionResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The grant results are not read. Both permissions are rechecked directly, and both
            // must be granted to continue.
            if (ContextCompat.CheckSelfPermission((Context)(Activity)(Forms.Context), Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted &&
            ContextCompat.CheckSelfPermission((Context)(Activity)(Forms.Context), Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
            {
                GetLocationStatus();
            }
            else
            {
                _discoverHiPage.IsPermissionGranted = false;
            }
        }

        private void GetLocationStatus()
        {
            // Subscribing before connecting and unsubscribing on the first result means each call
            // to GetLocationStatus handles exactly one status.
            _googleLocationApiClientManager.LocationStatusResultEventHandler += OnLocationResult;
            _googleLocationApiClientManager.ConnectToLocationStatusApi();
        }

        private void OnLocationResult(object sender, CustomEventArguments args)
        {
            var eventargs = args as CustomEventArguments;
            _googleLocationApiClientManager.LocationStatusResultEventHandler -= OnLocationResult;
            switch (eventargs.LocationStatus)
            {
                case LocationStatus.LocationSettingsStatusSuccess:
                    {
                        TurnOnBlutooth();
                        break;
                    }
                case LocationStatus.LocationSettingsStatusResolutionRequired:
                    {
                        // Opens the system location dialog, whose outcome returns through
                        // OnActivityResult with LOCATION_REQUEST_CODE.
                        eventargs.LocationSettingsResult.Status.StartResolutionForResult((Forms.Context as Activity), LOCATION_REQUEST_CODE);
                        break;
                    }
                case LocationStatus.LocationSettingsStatusInadequate:
                    {
                        // An inadequate status asks again straight away, up to the same limit as a
                        // cancelled location dialog.
                        _locationRequestDeniedCount++;
                        if (_locationRequestDeniedCount >= MAX_BLE_LOCATION_REQUEST_COUNT)
                        {
                            this._discoverHiPage.IsBluetoothLocationEnabled = false;
                            break;
                        }
                        this.GetLocationStatus();
                        break;
                    }
             }  
        }

        public static void OnActivityResultStatic(int requestCode, Result resultCode, Intent data)
        {
            _instance.OnActivityResult(requestCode, resultCode, data);
        }

        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // A cancel with any code other than LOCATION_REQUEST_CODE counts as a Bluetooth
            // refusal. Example: a third cancelled location dialog brings that counter to 3, so the
            // page is told Bluetooth or location is off and nothing is retried.
            if (resultCode == Result.Canceled)
            {
                if (requestCode == LOCATION_REQUEST_CODE)
                {
                    _locationRequestDeniedCount++;
                }
                else
                {
                    _bleRequestDeniedCount++;
                }
                if (_locationRequestDeniedCount >= MAX_BLE_LOCATION_REQUEST_COUNT || _bleRequestDeniedCount >= MAX_BLE_LOCATION_REQUEST_COUNT)
                {
                    this._discoverHiPage.IsBluetoothLocationEnabled = false;
                    return;
                }
            }
            // Below the limit, and for any result that was not cancelled, the scan flow restarts
            // from the location check while the pair flow retries the Bluetooth step.
            if (!isPairing)
                this.GetLocationStatus();
            else
                this.TurnOnBlutooth();
        }

        protected void TurnOnBlutooth()
        {
            // When the adapter is off, an enable request is started and the method stops; it
            // resumes through OnActivityResult.
            if (!_bleAdapter.GetBleState())
            {
                var ble = new Intent("android.bluetooth.adapter.action.REQUEST_ENABLE");
                (Forms.Context as Activity).StartActivityForResult(ble, BLE_REQUEST_CODE);
                return;
            }

            if (!isPairing)
            {
                // In the scan flow, Bluetooth being on is the last check, so the page is told that
                // permissions are granted.
                _discoverHiPage.IsPermissionGranted = true;
                return;
            }

            // Pauses WAITAFTERBLUETOOTHTURNEDON milliseconds on the calling thread, then runs the
            // pair button's command with its parameter.
            Thread.Sleep(WAITAFTERBLUETOOTHTURNEDON);
            pairButton.Command.Execute(pairButton.CommandParameter);
        }

        private void ScanButton_Clicked(Object sender, EventArgs e)
        {
            isPairing = false;
            _locationRequestDeniedCount = 0;
            _bleRequestDeniedCount = 0;
            GetLocationStatus();
        }

        void PairButton_Clicked(Object sender, EventArgs e)
        {
            // The pair flow skips the permission and location checks and starts at the Bluetooth
            // step.
            isPairing = true;
            _locationRequestDeniedCount = 0;
            _bleRequestDeniedCount = 0;
            TurnOnBlutooth();
        }
    }
}
