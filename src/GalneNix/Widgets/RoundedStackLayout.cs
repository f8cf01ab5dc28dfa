/*
 * A stack layout that holds a corner radius, a border colour and a border width as one-way
 * bindable values. Their defaults are zero radius, the default colour and zero width. The class
 * itself applies none of them.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class RoundedStackLayout : StackLayout
	{
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
			nameof(CornerRadius), 
			typeof(double), 
			typeof(Button), 
			0d, 
			BindingMode.OneWay);

		public double CornerRadius
		{
			get => (double)GetValue(CornerRadiusProperty);
			set => SetValue(CornerRadiusProperty, value);
		}

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			nameof(BorderColorProperty),
			typeof(Color),
			typeof(CircularImage),
			default(Color), 
			BindingMode.OneWay);

		public Color BorderColor
		{
			get => (Color)GetValue(BorderColorProperty);
			set => SetValue(BorderColorProperty, value);
		}

		public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
			nameof(BorderWidth),
			typeof(int),
			typeof(CircularImage), 
			0, 
			BindingMode.OneWay);

		/// <summary>
		/// The border width is a whole number, unlike the fractional corner radius.
		/// </summary>
		public int BorderWidth
		{
			get => (int)GetValue(BorderWidthProperty);
			set => SetValue(BorderWidthProperty, value);
		}

		public RoundedStackLayout()
		{ }
	}
}
