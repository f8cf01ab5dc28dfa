using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostPrefittingPage : ContentPage
    {
        /// <summary>
        /// Shown when prefitting has ended (PostPrefittingViewModel): heading, description and the button that starts pairing; appearing is forwarded to the view model.
        /// </summary>
        public PostPrefittingPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
