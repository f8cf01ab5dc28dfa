using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrefittingHearingSuccessPage : ContentPage
    {
        /// <summary>
        /// Shows the prefitting module list of PrefittingHearingSuccessViewModel; appearing is forwarded to it.
        /// </summary>
        public PrefittingHearingSuccessPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
