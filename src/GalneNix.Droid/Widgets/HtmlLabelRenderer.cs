/*
 * Shows a Label's text as parsed HTML, with CustomTagHandler receiving the tags the Android parser
 * does not handle itself. The text is converted when the element is attached and again whenever
 * Text changes.
 */
using Android.Text;
using Android.Widget;
using Telravio.Core.Logging;
using GalneNix.Droid.HtmlHandling;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GalneNix.Droid.Widgets
{
    class HtmlLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged( ElementChangedEventArgs<Label> e )
        {
            base.OnElementChanged( e );

            bool invalidElement = (Element == null) || (Element.Text == null);

            if (Control == null || invalidElement)
            {
                Log.Warning( "Could not show html, Element text not valid" );
                return;
            }

            // The Spannable buffer type keeps the parsed spans attached to the TextView's text.
            Control.SetText( Html.FromHtml( Element.Text, null, new CustomTagHandler() ), TextView.BufferType.Spannable );
        }

        protected override void OnElementPropertyChanged( object sender, global::System.ComponentModel.PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            bool invalidElement = (Element == null) || (Element.Text == null);
            // Null text is checked before the property name, so any property change while Text is
            // null logs the warning.
            if ( invalidElement )
            {
                Log.Warning( "Could not show html, Element text not valid" );
                return;
            }

            if ( e.PropertyName == Label.TextProperty.PropertyName && Control != null )
            {
                Control.SetText( Html.FromHtml( Element.Text, null, new CustomTagHandler() ), TextView.BufferType.Spannable );
            }
        }
    }
}
