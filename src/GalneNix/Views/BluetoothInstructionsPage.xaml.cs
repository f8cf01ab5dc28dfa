using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BluetoothInstructionsPage : ContentPage
    {
        /// <summary>
        /// The two panels of Bluetooth pairing instructions (BluetoothInstructionsViewModel) and
        /// the Next button. A ContentPage, so onboarding can add it to its carousel. Appearing is
        /// forwarded to the view model.
        /// </summary>
        public BluetoothInstructionsPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
