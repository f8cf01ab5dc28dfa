using GalneNix.ViewModels.Debugging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugReconnectHcpPage : ContentPage
    {
        /// <summary>
        /// Relinks the app to a care professional on a chosen backend (DebugReconnectHcpViewModel):
        /// the backend picker, the two halves of the web code, the reconnect button and the
        /// outcome.
        /// </summary>
        public DebugReconnectHcpPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }

        /// <summary>
        /// The view model logs in with WebCode, so the page keeps it the two halves joined.
        /// </summary>
        private void OnWebCodePartChanged(object sender, TextChangedEventArgs e)
        {
            if (BindingContext is DebugReconnectHcpViewModel viewModel)
            {
                viewModel.WebCode = (FirstPartWebCodeEntry.Text ?? string.Empty) + (SecondPartWebCodeEntry.Text ?? string.Empty);
            }
        }
    }
}
