/*
 * Gives a RoundedStackLayout's native view group a GradientDrawable background with its background
 * colour, rounded corners and a border. The drawable is built when the element is attached. It is
 * rebuilt when the corner radius, border colour or border width changes.
 */
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using GalneNix.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace GalneNix.Droid.Widgets
{
    public class RoundedStackLayoutRenderer : VisualElementRenderer<RoundedStackLayout>
    {
        protected override void OnElementChanged( ElementChangedEventArgs<RoundedStackLayout> e )
        {
            base.OnElementChanged( e );

            if ( this.ViewGroup != null && this.Element != null )
            {
                this.UpdateBackgroundDrawable( this.Element.BackgroundColor, this.Element.CornerRadius, this.Element.BorderColor, this.Element.BorderWidth );
            }
        }

        protected override void OnElementPropertyChanged( object sender, global::System.ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            if ( e != null && this.ViewGroup != null && this.Element != null )
            {
                if ( ( e.PropertyName == RoundedStackLayout.CornerRadiusProperty.PropertyName ) ||
                     ( e.PropertyName == RoundedStackLayout.BorderColorProperty.PropertyName ) ||
                     ( e.PropertyName == RoundedStackLayout.BorderWidthProperty.PropertyName ) )
                {
                    this.UpdateBackgroundDrawable( this.Element.BackgroundColor, this.Element.CornerRadius, this.Element.BorderColor, this.Element.BorderWidth );
                }
            }
        }

        private void UpdateBackgroundDrawable( Color backgroundColor, double cornerRadius, Color borderColor, int borderWidth )
        {
            var border = new GradientDrawable();
            // R, G and B all equal to -1 mark Xamarin.Forms Color.Default, meaning no background
            // colour was set; a fixed colour is used in that case.
            if ( (backgroundColor.R == -1) && (backgroundColor.G == -1) && (backgroundColor.B == -1) )
            {
                border.SetColor( Android.Graphics.Color.ParseColor(@"#ff2c2e2f") );
            }
            else
            {
                border.SetColor( backgroundColor.ToAndroid() );
            }
            // CornerRadius is given in dp and converted to pixels here. borderWidth goes to
            // SetStroke unconverted, so it counts in pixels.
            border.SetCornerRadius( (float) DpToPx( cornerRadius ) );
            border.SetStroke( borderWidth, borderColor.ToAndroid() );

            var stacklayoutState = new StateListDrawable();
            // An empty state set matches every state, so the same background shows in all of them.
            stacklayoutState.AddState( new int[] { }, border );

            this.ViewGroup.SetBackground( stacklayoutState );
        }

        private double DpToPx( double dp )
        {
            var metrics = Android.App.Application.Context.Resources.DisplayMetrics;
            // For example, 8 dp at density 2.5 becomes 20 px.
            return ( dp * ( metrics.Density ) );
        }
    }
}
