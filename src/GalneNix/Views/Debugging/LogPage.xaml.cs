using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogPage : ContentPage
    {
        /// <summary>
        /// The app's log entries (LogViewModel), newest first, coloured by type. Appearing is
        /// forwarded to the view model.
        /// </summary>
        public LogPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
