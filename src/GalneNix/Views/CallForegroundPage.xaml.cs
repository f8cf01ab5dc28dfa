using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallForegroundPage : ContentPage
    {
        /// <summary>
        /// An incoming call from the hearing-care professional (CallForegroundViewModel): the
        /// fitter, the call state and the decline and accept buttons. Appearing is forwarded to
        /// the view model.
        /// </summary>
        public CallForegroundPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
