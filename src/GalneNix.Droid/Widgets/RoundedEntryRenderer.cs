/*
 * Gives an Entry a white, rounded background with a thin gray outline from the
 * ColorGrayDefaultEmphasize resource. The background is rebuilt each time the entry's size
 * changes.
 */
namespace GalneNix.Droid.Widgets
{
    using System;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Color = Android.Graphics.Color;

    public class RoundedEntryRenderer : EntryRenderer
    {
        GradientDrawable _normal;
        protected override void OnElementChanged( ElementChangedEventArgs<Entry> e )
        {
            base.OnElementChanged( e );

            if (Control != null)
            {
                var entry = e.NewElement;

                entry.SizeChanged += ( s, args ) =>
                {
                    // The radius is twice the smaller side, for example 80 for a 300x40 entry.
                    // That is well over half the height, so the short ends come out fully rounded.
                    var borderSize = (float) Math.Min( entry.Width, entry.Height )*2;

                    _normal = new GradientDrawable();
                    _normal.SetColor( ( int )Color.White );
                    _normal.SetCornerRadius( borderSize );
                    _normal.SetStroke( 1, ( ( Xamarin.Forms.Color )( ( Xamarin.Forms.Application )App.Instance ).Resources[ "ColorGrayDefaultEmphasize" ] ).ToAndroid() );


                    var states = new StateListDrawable();
                    // An empty state set matches every state, so this one drawable is used
                    // whatever state the control is in.
                    states.AddState( new int[] { }, _normal ); // normal state

                    Control.SetBackground( states );
                };
            }
        }
    }
}
