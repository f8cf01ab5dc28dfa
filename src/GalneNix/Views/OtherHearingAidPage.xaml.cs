using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherHearingAidPage : ContentPage
    {
        /// <summary>
        /// Shows the static texts and image of OtherHearingAidViewModel; appearing is forwarded to it.
        /// </summary>
        public OtherHearingAidPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
