/*
 * Extends CachedImageView with two two-way bindable properties, a border color and an integer
 * border width, which this type only stores. The constructor sets the width to 0 again, matching
 * the property default, so a new instance starts with no border width.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	/// <summary>
	/// Circular image.
	/// </summary>
	public class CircularImage : CachedImageView
	{
		public Color BorderColor { 
			get { return (Color)GetValue (BorderColorProperty); } 
			set { SetValue (BorderColorProperty, value); }
		} 
		public static readonly BindableProperty BorderColorProperty = 
			BindableProperty.Create("BorderColor", typeof(Color), typeof(CircularImage), new Color(), BindingMode.TwoWay);

		/// <summary>
		/// The width is stored as an int and has no change callback here, so setting it only
		/// updates the bindable value.
		/// </summary>
		public int BorderWidth { get { return (int)(GetValue (BorderWidthProperty)); } set { SetValue (BorderWidthProperty, value); } } public static readonly BindableProperty BorderWidthProperty = 
			BindableProperty.Create("BorderWidth", typeof(int), typeof(CircularImage), 0, BindingMode.TwoWay);

		public CircularImage()
		{
			BorderWidth = 0;
		}
	}
}
