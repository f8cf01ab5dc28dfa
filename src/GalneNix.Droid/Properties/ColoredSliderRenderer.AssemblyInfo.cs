using GalneNix.Droid.Widgets;
using GalneNix.Widgets;
using Xamarin.Forms;

// ColoredSliderRenderer draws ColoredSlider (its own file: it comes into the build with the renderer).
[assembly: ExportRenderer(typeof(ColoredSlider), typeof(ColoredSliderRenderer))]
