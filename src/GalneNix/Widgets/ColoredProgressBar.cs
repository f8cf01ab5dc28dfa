/*
 * Extends the stock ProgressBar with two two-way bindable properties, a bar color and a large-bar
 * flag, that this type only stores for other code to read. The color defaults to a
 * default-constructed Color and the flag to false, and neither property has a change callback.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	/// <summary>
	/// Colored progress bar.
	/// </summary>
	public class ColoredProgressBar : ProgressBar
	{
		#region progress bar color bindable property
		public Color BarColor { 
			get { return (Color)GetValue (BarColorProperty); } 
			set { SetValue (BarColorProperty, value); }
		} 

		public static readonly BindableProperty BarColorProperty =
			BindableProperty.Create("BarColor", typeof(Color), typeof(ColoredProgressBar), new Color(), BindingMode.TwoWay);

		#endregion

		#region IsLargeBar bindable property
		public bool IsLargeBar { 
			get { return (bool)GetValue (IsLargeBarProperty); } 
			set { SetValue (IsLargeBarProperty, value); }
		} 

		public static readonly BindableProperty IsLargeBarProperty =
			BindableProperty.Create("IsLargeBar", typeof(bool), typeof(ColoredProgressBar), false, BindingMode.TwoWay);
		#endregion
	}
}
