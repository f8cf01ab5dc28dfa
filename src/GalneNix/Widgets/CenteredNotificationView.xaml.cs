/*
 * Content view exposing its ContentStackLayout through the settable ContentLayout property,
 * assigned at construction.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class CenteredNotificationView : ContentView
	{
		public CenteredNotificationView()
		{
			InitializeComponent();
			ContentLayout = ContentStackLayout;
		}

		public StackLayout ContentLayout
		{
			get; set;
		}
	}
}
