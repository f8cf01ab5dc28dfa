using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalneNix.ViewModels.Base;

namespace GalneNix.Views
{
	public partial class BandEqualizerInterstitalPage : ContentPage
	{
		/// <summary>
		/// Only loads its markup; the page has no code-side logic.
		/// </summary>
		public BandEqualizerInterstitalPage ()
		{
			InitializeComponent ();
		}
	}
}
