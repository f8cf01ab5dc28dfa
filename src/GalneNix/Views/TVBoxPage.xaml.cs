/*
 * A content page with compiled XAML that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TVBoxPage : ContentPage
    {
        public TVBoxPage()
        {
            InitializeComponent();
        }
    }
}
