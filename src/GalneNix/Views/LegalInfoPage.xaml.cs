/*
 * Legal information page whose XAML is compiled at build time via XamlCompilation. The constructor
 * only loads it.
 */
using GalneNix.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GalneNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalInfoPage
    {
        public LegalInfoPage()
        {
            InitializeComponent();
        }
    }
}
