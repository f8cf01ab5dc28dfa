using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrefittingHearingAidPage : ContentPage
    {
        /// <summary>
        /// Shows the header image and text of PrefittingHearingAidViewModel; appearing is forwarded to it.
        /// </summary>
        public PrefittingHearingAidPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
