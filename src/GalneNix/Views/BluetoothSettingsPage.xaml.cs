/*
 * Xamarin.Forms page code-behind; construction only builds the layout declared in its compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalneNix.Resources;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BluetoothSettingsPage : ContentPage
	{
		public BluetoothSettingsPage ()
		{
			InitializeComponent ();
		}
	}
}
