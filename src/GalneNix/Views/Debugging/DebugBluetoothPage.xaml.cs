/*
 * Code-behind for a debug page that only loads its XAML layout on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    public partial class DebugBluetoothPage : ContentPage
    {
        public DebugBluetoothPage()
        {
            // Runtime XAML load keyed on this type, building the declared element tree.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (DebugBluetoothPage));
        }
    }
}
