using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugPage : ContentPage
    {
        /// <summary>
        /// The hidden debug menu (DebugViewModel): selecting a tool opens it, and the view model
        /// clears the selection again. Appearing is forwarded to the view model.
        /// </summary>
        public DebugPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
