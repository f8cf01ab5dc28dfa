using Xamarin.Forms;

namespace GalneNix.Views.Onboarding
{
	/// <summary>
	/// Onboarding step that offers the first hearing lesson (TrainNextCommand) or skips it
	/// (TrainSkipCommand); both commands come from OnBoardingPageViewModel.
	/// </summary>
	public partial class TrainOnBoarding : ContentPage
	{
		public TrainOnBoarding()
		{
			InitializeComponent();
		}
	}
}
