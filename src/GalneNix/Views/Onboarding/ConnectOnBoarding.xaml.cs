using GalneNix.Widgets;
using Xamarin.Forms;

namespace GalneNix.Views.Onboarding
{
	/// <summary>
	/// Onboarding step that links the user to the hearing-care professional with a web code.
	/// OnBoardingPageViewModel reads the code entries from ConnectHCPWidget and enables
	/// ConnectButton itself once both halves are long enough; the button runs ConnectNextCommand.
	/// </summary>
	public partial class ConnectOnBoarding : ContentPage
	{
		public ConnectHCPWidget ConnectHCPWidget { get; private set; }

		public Button ConnectButton { get; private set; }

		public ConnectOnBoarding()
		{
			InitializeComponent();
			ConnectHCPWidget = connectHCPWidget;
			ConnectButton = connectButton;
		}
	}
}
