using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrefittingSurveyIntroPage : ContentPage
    {
        /// <summary>
        /// Introduction to the prefitting survey (PrefittingSurveyIntroViewModel): image, heading, text and the start button; appearing is forwarded to the view model.
        /// </summary>
        public PrefittingSurveyIntroPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
