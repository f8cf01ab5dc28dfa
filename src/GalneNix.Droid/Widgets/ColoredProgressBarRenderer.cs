/*
 * Applies a ColoredProgressBar's bar color and large-bar flag to the native progress bar. Both are
 * applied when the element is attached and again when their properties change. Each update method
 * returns early until both the element and the native control exist.
 */
using GalneNix.Widgets;
using Xamarin.Forms.Platform.Android;
using ProgressBarRenderer = Xamarin.Forms.Platform.Android.ProgressBarRenderer;

namespace GalneNix.Droid.Widgets
{
    public class ColoredProgressBarRenderer : ProgressBarRenderer
    {
        #region Constants
        /// <summary>
        /// Vertical scale factor for the native bar, applied only when IsLargeBar is set.
        /// </summary>
        private const float HeightScaleMultiplicator = 15;
        #endregion

        public ColoredProgressBarRenderer()
        {
        }

        protected override void OnElementChanged( ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e )
        {
            base.OnElementChanged( e );

            UpdateColor();
            UpdateBarSize();
        }

        protected override void OnElementPropertyChanged( object sender, global::System.ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            if (e.PropertyName == ColoredProgressBar.BarColorProperty.PropertyName)
            {
                UpdateColor();
            }
            else if (e.PropertyName == ColoredProgressBar.IsLargeBarProperty.PropertyName)
            {
                UpdateBarSize();
            }
        }

        private void UpdateColor()
        {
            var element = Element as ColoredProgressBar;

            if (element == null || Control == null)
            {
                return;
            }

            // Both drawables are tinted because the bar may show either one. SrcIn keeps each
            // drawable's shape and replaces its colour.
            Control.IndeterminateDrawable.SetColorFilter( element.BarColor.ToAndroid(), global::Android.Graphics.PorterDuff.Mode.SrcIn );
            Control.ProgressDrawable.SetColorFilter( element.BarColor.ToAndroid(), global::Android.Graphics.PorterDuff.Mode.SrcIn );
        }

        private void UpdateBarSize()
        {
            var element = Element as ColoredProgressBar;

            // When IsLargeBar is false, nothing is changed.
            if (Control == null || element == null || !element.IsLargeBar)
            {
                return;
            }

            // ScaleY stretches the drawn bar around its pivot without changing its layout height.
            Control.ScaleY = HeightScaleMultiplicator;
        }
    }
}
