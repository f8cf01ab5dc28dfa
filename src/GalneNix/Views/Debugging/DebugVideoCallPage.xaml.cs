/*
 * Code-behind for a debug page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugVideoCallPage : ContentPage
    {
        public DebugVideoCallPage()
        {
            // Generated method that builds the compiled XAML tree and assigns named elements.
            InitializeComponent();
        }
    }
}
