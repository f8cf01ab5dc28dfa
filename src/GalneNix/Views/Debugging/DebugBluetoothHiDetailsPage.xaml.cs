/*
 * Code-behind with no logic of its own; the page's content is defined in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    public partial class DebugBluetoothHiDetailsPage : ContentPage
    {
        public DebugBluetoothHiDetailsPage ()
        {
            // Loads this type's XAML at runtime, so the page's children exist only after it runs.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (DebugBluetoothHiDetailsPage));
        }
    }
}
