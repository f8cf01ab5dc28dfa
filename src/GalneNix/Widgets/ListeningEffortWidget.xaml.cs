/*
 * Loads the view's XAML-defined layout and adds no behaviour of its own in code.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class ListeningEffortWidget : ContentView
    {
        public ListeningEffortWidget ()
        {
            InitializeComponent ();
        }
    }
}
