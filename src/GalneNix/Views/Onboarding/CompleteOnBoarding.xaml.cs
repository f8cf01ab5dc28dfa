using Xamarin.Forms;

namespace GalneNix.Views.Onboarding
{
	/// <summary>
	/// Last onboarding step: the button runs CompleteNextCommand of OnBoardingPageViewModel, which
	/// shows the app's first page.
	/// </summary>
	public partial class CompleteOnBoarding : ContentPage
	{
		public CompleteOnBoarding()
		{
			InitializeComponent();
		}
	}
}
