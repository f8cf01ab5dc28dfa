/*
 * A content page whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugBluetoothActiveProgramInfoFitbitPage : ContentPage
    {
        public DebugBluetoothActiveProgramInfoFitbitPage()
        {
            // Builds the controls declared in XAML, which must happen before any code uses them.
            InitializeComponent();
        }
    }
}
