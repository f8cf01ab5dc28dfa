/*
 * Code-behind page that loads its content from paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
	public partial class BandEqualizerInterstitalPage : ContentPage
	{
		public BandEqualizerInterstitalPage ()
		{
			InitializeComponent ();
		}
	}
}
