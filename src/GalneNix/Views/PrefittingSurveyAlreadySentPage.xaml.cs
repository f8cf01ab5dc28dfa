using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrefittingSurveyAlreadySentPage : ContentPage
    {
        /// <summary>
        /// Shown when the prefitting survey was sent before (PrefittingSurveyAlreadySentViewModel); appearing is forwarded to the view model.
        /// </summary>
        public PrefittingSurveyAlreadySentPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
