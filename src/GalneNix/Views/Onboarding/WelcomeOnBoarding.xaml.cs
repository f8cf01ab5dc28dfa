using Xamarin.Forms;

namespace GalneNix.Views.Onboarding
{
	/// <summary>
	/// First onboarding step: the welcome and the start button (WelcomeStartCommand of
	/// OnBoardingPageViewModel, the carousel's binding context). WelcomeImage is handed to the view
	/// model by OnBoardingPage.
	/// </summary>
	public partial class WelcomeOnBoarding : ContentPage
	{
		public Image WelcomeImage { get; private set; }

		public WelcomeOnBoarding()
		{
			InitializeComponent();
			WelcomeImage = welcomeImage;
		}
	}
}
