/*
 * Code-behind that just loads the XAML layout, with no added properties or handlers.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class TakeQuiz : ContentView
	{
		public TakeQuiz ()
		{
			InitializeComponent ();
		}
	}
}
