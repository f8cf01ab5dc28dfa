using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Widgets
{
	/// <summary>
	/// Body row of a centred notification: the text of its DescriptionContentViewModel.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PopupDescriptionContentWidget : ContentView
	{
		public PopupDescriptionContentWidget()
		{
			InitializeComponent();
		}
	}
}
