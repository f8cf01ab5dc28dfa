using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicePage : ContentPage
    {
        /// <summary>
        /// Remote control of the hearing aids (DeviceViewModel): program, volume, sound balance,
        /// tinnitus, TV box and spatial configurator. The notification template shows the
        /// view model's centred notification; appearing is forwarded to it.
        /// </summary>
        public DevicePage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
