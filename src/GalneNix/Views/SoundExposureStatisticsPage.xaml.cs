using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SoundExposureStatisticsPage : ContentPage
    {
        /// <summary>
        /// Sound exposure of a day (SoundExposureStatisticsViewModel): the day with its arrows and
        /// the statistics image. Appearing is forwarded to the view model.
        /// </summary>
        public SoundExposureStatisticsPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
