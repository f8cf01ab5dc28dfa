using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BLEPairingProcessPage : ContentPage
    {
        /// <summary>
        /// Sets no BindingContext; the view model must be assigned by the caller.
        /// </summary>
        public BLEPairingProcessPage()
        {
            // Builds the XAML tree; bindings resolve against BindingContext assigned later.
            InitializeComponent();
        }
    }
}
