/*
 * While a content page is shown, puts a radar icon tinted with the app's PrimaryAppColor resource
 * on the hosting activity's action bar. When the page disappears, the icon is replaced with a
 * transparent drawable. OnElementChanged sets the icon and hooks the page's Appearing and
 * Disappearing events once per renderer. The helper methods choose the theme-aware resource
 * overloads on newer API levels.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using GalneNix.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Xamarin.Forms.View;
using XamAppCompat = Xamarin.Forms.Platform.Android;

namespace GalneNix.Droid.Widgets
{
    // ReSharper disable once InconsistentNaming
    public class MasterContentPageRenderer : XamAppCompat.PageRenderer
    {
        /// <summary>
        /// Set once the page events are hooked, so repeated element changes do not add duplicate
        /// handlers.
        /// </summary>
        private bool _registered;

        protected override void OnElementChanged( XamAppCompat.ElementChangedEventArgs<Page> e )
        {
            base.OnElementChanged( e );

            RegisterLifecycleCalls();
            SetTintedIcon();
        }

        private void RegisterLifecycleCalls()
        {
            var contentPage = Element as ContentPage;
            if ( contentPage == null || _registered )
            {
                return;
            }

            contentPage.Appearing += ( sender, e ) => SetTintedIcon();
            contentPage.Disappearing += ( sender, e ) => RemoveIcon();
            _registered = true;
        }

        private void RemoveIcon()
        {
            SetIconDrawable( null );
        }

        private void SetTintedIcon()
        {
            const int radarResourceId = Resource.Drawable.radar;
            Drawable drawable = this.GetDrawable( radarResourceId );

            if ( drawable == null )
            {
                return;
            }

            // Requires a Xamarin.Forms Color stored under PrimaryAppColor in the application
            // resources. A missing key or a value of another type makes this throw.
            var color = ( Xamarin.Forms.Color )( ( Xamarin.Forms.Application )App.Instance ).Resources[ "PrimaryAppColor" ];
            drawable.SetColorFilter( color.ToAndroid(), PorterDuff.Mode.SrcIn );
            SetIconDrawable( drawable );
        }

        private void SetIconDrawable( Drawable iconDrawable )
        {
            var activity = Context as Activity;
            if ( activity == null )
            {
                return;
            }

            ActionBar actionBar = activity.ActionBar;
            // A transparent ColorDrawable replaces null, so removing the icon shows nothing in its
            // place.
            actionBar.SetIcon( iconDrawable ?? new ColorDrawable( this.GetColor( global::Android.Resource.Color.Transparent ) ) );
        }
        
        private Drawable GetDrawable(int resourceId)
        {
            // The theme overload exists from Lollipop on; older versions use the call without a
            // theme.
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop )
            {
                return this.Resources.GetDrawable( resourceId, this.Context.Theme );
            }

            return this.Resources.GetDrawable( resourceId );
        }

        private Android.Graphics.Color GetColor( int resourceId )
        {
            // ReSharper disable once ObsoleteMemberUsageWarning
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.M )
            {
                return this.Resources.GetColor( resourceId, this.Context.Theme );
            }

            return this.Resources.GetColor( resourceId );
        }
    }
}
