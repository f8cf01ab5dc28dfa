/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;

namespace GalneNix.Views {
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ToneGeneratorPage: ContentPage {
        public ToneGeneratorPage()
        {
            // Loads the controls declared in XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
