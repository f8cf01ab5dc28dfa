/*
 * Asks for write access to external storage on behalf of a pairing page and passes the answer to
 * its view model. When the page raises OnRequestPermission, the sender is kept as the view model,
 * which is either told at once that access is granted or made to wait for a system request sent
 * with code 3. The static OnPermissionResultStatic takes results for that code only and forwards
 * the first grant result to the latest renderer held in _instance.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using GalneNix.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using GalneNix.ViewModels;

namespace GalneNix.Droid.Widgets
{
    public class PairingProcessPageRenderer : PageRenderer
    {
        PairingProcessPage _page;
        PairingProcessViewModel _bindingContext;

        static PairingProcessPageRenderer _instance;
        public const int PAIRING_PROCESS_STORAGE_PERMISSION = 3;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Page> e)
        {
            base.OnElementChanged(e);

            // Only removal of the page is skipped; any other change re-registers this renderer as
            // the instance and hooks the new page's event.
            if (e.OldElement != null && e.NewElement == null)
            {
                return;
            }

            _instance = this;

            this._page = e.NewElement as PairingProcessPage;

            this._page.OnRequestPermission += OnRequestPermission;
        }

        void OnRequestPermission(object sender, EventArgs e)
        {
            // The sender is expected to be the view model and is kept, because the permission
            // answer arrives later in a separate call.
            _bindingContext = sender as PairingProcessViewModel;

           if (ContextCompat.CheckSelfPermission((Context)(Activity)(Forms.Context), Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Denied)
            {
                ActivityCompat.RequestPermissions((Activity)(Forms.Context), new string[] { Android.Manifest.Permission.WriteExternalStorage }, PAIRING_PROCESS_STORAGE_PERMISSION);
            }
            else
            {
                _bindingContext.OnPermissionResult(true);
            }
        }


        internal static void OnPermissionResultStatic(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode == PAIRING_PROCESS_STORAGE_PERMISSION && _instance != null)
            {
                _instance.OnPermissionResult(requestCode, permissions, grantResults);
            }
        }

        void OnPermissionResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // An empty result array, as Android gives for an interrupted request, reports nothing.
            if (grantResults.Length > 0 && _bindingContext != null)
            {
                _bindingContext.OnPermissionResult(grantResults[0] == Android.Content.PM.Permission.Granted);
            }
        }
    }
}
