/*
 * A view backed by XAML that exposes a zoom level and a direction as bindable values, defaulting
 * to 0 and null, for its markup and callers to bind.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class SpatialConfigurator : ContentView
	{
		public static readonly BindableProperty ZoomProperty = BindableProperty.Create(
			nameof(Zoom),
			typeof(int),
			typeof(SpatialConfigurator),
			default(int),
			BindingMode.OneWay);

		public int Zoom
		{
			get => (int)GetValue(ZoomProperty);
			set => SetValue(ZoomProperty, value);
		}

		public static readonly BindableProperty DirectionProperty = BindableProperty.Create(
			nameof(Direction),
			typeof(string),
			typeof(SpatialConfigurator),
			null,
			BindingMode.OneWay);

		public string Direction
		{
			get => (string)GetValue(DirectionProperty);
			set => SetValue(DirectionProperty, value);
		}

		public SpatialConfigurator()
		{
			// Loads the XAML part of the view; it must run before any element defined there is
			// used.
			InitializeComponent();
		}
	}
}
