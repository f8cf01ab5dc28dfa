using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentPage : ContentPage
    {
        /// <summary>
        /// The consent statement (ConsentViewModel) with the links to privacy policy and terms and
        /// the accept button. Appearing is forwarded to the view model.
        /// </summary>
        public ConsentPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
