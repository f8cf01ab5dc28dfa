/*
 * Code-behind for a debug page whose layout and behaviour come only from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    public partial class DebugBluetoothConnectionPage : ContentPage
    {
        public DebugBluetoothConnectionPage()
        {
            // Parses this type's XAML at runtime, creating the page's child elements.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (DebugBluetoothConnectionPage));
        }
    }
}
