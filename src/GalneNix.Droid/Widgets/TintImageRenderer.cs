/*
 * Applies a TintImage's TintColor to the native image as a SrcIn colour filter, both on attachment
 * and whenever TintColor changes. A transparent tint clears the filter instead.
 */
using System.ComponentModel;
using Android.Graphics;
using GalneNix.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GalneNix.Droid.Widgets
{
    public class TintImageRenderer : ImageRenderer
    {
        /// <summary>
        /// Holds the last non-null element, cast when it is attached. The cast throws for an Image
        /// that is not a TintImage.
        /// </summary>
        protected TintImage TintElement;

        protected override void OnElementChanged( ElementChangedEventArgs<Image> e )
        {
            base.OnElementChanged( e );

            if (Control == null)
            {
                return;
            }

            if (e.NewElement == null)
            {
                return;
            }

            TintElement = (TintImage) e.NewElement;

            SetTint();
        }

        protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            if (e.PropertyName == TintImage.TintColorProperty.PropertyName)
            {
                SetTint();
            }
        }

        private void SetTint()
        {
            if (TintElement == null)
            {
                return;
            }


            // Transparent means no tint, because a transparent SrcIn filter would make the whole
            // image transparent.
            if (TintElement.TintColor == Xamarin.Forms.Color.Transparent)
            {
                Control.ClearColorFilter();
            }
            else
            {
                Control.SetColorFilter( TintElement.TintColor.ToAndroid(), PorterDuff.Mode.SrcIn );
            }
        }
    }
}
