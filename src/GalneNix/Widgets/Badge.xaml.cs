/*
 * Content view that loads its layout from paired XAML markup when constructed.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class Badge : ContentView
	{
		public Badge()
		{
			InitializeComponent();
		}
	}
}
