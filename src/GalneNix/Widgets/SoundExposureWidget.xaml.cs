/*
 * Only loads the view's XAML layout; this class defines no members of its own.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class SoundExposureWidget : ContentView
	{
		public SoundExposureWidget ()
		{
			InitializeComponent ();
		}
	}
}
