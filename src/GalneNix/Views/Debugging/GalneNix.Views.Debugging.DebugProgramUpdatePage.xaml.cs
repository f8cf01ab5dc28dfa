/*
 * Code-behind for a Xamarin.Forms page whose content comes from its XAML, compiled at build time.
 */
namespace GalneNix.Views.Debugging
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugProgramUpdatePage : ContentPage
    {
        public DebugProgramUpdatePage()
        {
            // Builds the XAML-defined content; named elements are unset before this call.
            this.InitializeComponent();
        }
    }
}
