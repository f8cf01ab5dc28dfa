using GalneNix.Droid.Widgets;
using GalneNix.Widgets;
using Xamarin.Forms;

// HtmlLabelRenderer draws HtmlLabel (its own file: it comes into the build with the renderer).
[assembly: ExportRenderer(typeof(HtmlLabel), typeof(HtmlLabelRenderer))]
