using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrefittingSurveyCompletedPage : ContentPage
    {
        /// <summary>
        /// End of the prefitting survey (PrefittingSurveyCompletedViewModel): heading, description, redo and finish buttons; appearing is forwarded to the view model.
        /// </summary>
        public PrefittingSurveyCompletedPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
