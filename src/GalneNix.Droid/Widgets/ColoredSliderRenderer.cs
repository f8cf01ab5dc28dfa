/*
 * Colours a ColoredSlider's native track with MaximumBarColor and its thumb with HandleColor when
 * the element is attached. After that, only HandleColor changes are reapplied.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GalneNix.Droid.Widgets
{
    using System.ComponentModel;
    using Android.Graphics;
    using GalneNix.Widgets;
    using SliderRenderer = Xamarin.Forms.Platform.Android.SliderRenderer;
    using Slider = Xamarin.Forms.Slider;
    using Color = Xamarin.Forms.Color;

    public class ColoredSliderRenderer : SliderRenderer
    {
        protected override void OnElementChanged( ElementChangedEventArgs<Slider> e )
        {
            base.OnElementChanged( e );

            if ( Control != null && e != null && e.NewElement != null )
            {
                // This cast throws if the renderer is attached to a Slider that is not a
                // ColoredSlider.
                var slider = ( ColoredSlider )e.NewElement;
                // The whole progress drawable is filtered with SrcIn, so all of its layers take
                // the single MaximumBarColor.
                Control.ProgressDrawable
                    .SetColorFilter( new PorterDuffColorFilter(
                        slider.MaximumBarColor.ToAndroid(),
                        PorterDuff.Mode.SrcIn ) );

                this.SetThumbColor( slider.HandleColor );
            }
        }

        private void SetThumbColor( Color colorToSet )
        {
            Control.Thumb
                .SetColorFilter( new PorterDuffColorFilter(
                    colorToSet.ToAndroid(),
                    PorterDuff.Mode.SrcIn ) );
        }

        protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            var slider = Element as ColoredSlider;
            if ( slider != null && Control != null && e != null
                 && e.PropertyName == "HandleColor" )
            {
                this.SetThumbColor( slider.HandleColor );
            }
        }
    }
}
