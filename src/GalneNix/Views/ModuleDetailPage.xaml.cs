using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModuleDetailPage : ContentPage
    {
        /// <summary>
        /// One module of the journey (ModuleDetailViewModel): its hearing lessons, educational lessons and quiz, each a section of info buttons shown when the view model makes it visible. Appearing is forwarded to the view model.
        /// </summary>
        public ModuleDetailPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
