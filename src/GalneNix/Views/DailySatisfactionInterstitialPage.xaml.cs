using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailySatisfactionInterstitialPage : ContentPage
    {
        /// <summary>
        /// Asks how the day went (DailySatisfactionInterstitialViewModel): the fitter, the tip
        /// text, the rating, the confirmation after rating and the skip button. Appearing is
        /// forwarded to the view model.
        /// </summary>
        public DailySatisfactionInterstitialPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
