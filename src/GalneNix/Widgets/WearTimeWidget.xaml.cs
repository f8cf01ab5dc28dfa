/*
 * Builds the view from its XAML markup and defines nothing further in code.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class WearTimeWidget : ContentView
    {
        public WearTimeWidget ()
        {
            InitializeComponent ();
        }
    }
}
