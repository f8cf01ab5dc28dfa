/*
 * Shows five journey achievement tiles, Newby through Expert, each built by the achievements
 * service once when the view model is constructed, with the page title and subtitle taken from the
 * app resources. Arriving on the page does nothing further. Leaving it reads the achievement flag
 * kept in the local value store and sends it as a tracking event.
 */
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.UserTacking;
using GalneNix.Services;

namespace GalneNix.ViewModels
{
	public class HearingSuccessesDetailViewModel : ViewWithTitleViewModel, INavigateable
	{
		#region Private constants

		/// <summary>
		/// Local store key whose integer value TrackMyAchivements reads as the reached achievement
		/// flag.
		/// </summary>
		private const string JourneyAchievementKey = "JourneyMaxAchievementKey";

		#endregion

		#region Private members

		private JourneyAchievementViewModel _firstAchievement;
		private JourneyAchievementViewModel _secondAchievement;
		private JourneyAchievementViewModel _thirdAchievement;
		private JourneyAchievementViewModel _fourthAchievement;
		private JourneyAchievementViewModel _fifthAchievement;
		private string _successesesTitle;

		#endregion

		#region Dependendencies

		private readonly ILocalizationService _localizationService;
		private readonly IJourneyAchievementsService _journeyAchievementsService;
		private readonly ILocalValueStoreService _localValueStoreService;
		private readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;

		#endregion

		#region Properties

		public JourneyAchievementViewModel FirstAchievement
		{
			get => _firstAchievement;
			set => SetValue(ref _firstAchievement, value);
		}

		public JourneyAchievementViewModel SecondAchievement
		{
			get => _secondAchievement;
			set => SetValue(ref _secondAchievement, value);
		}

		public JourneyAchievementViewModel ThirdAchievement
		{
			get => _thirdAchievement;
			set => SetValue(ref _thirdAchievement, value);
		}

		public JourneyAchievementViewModel FourthAchievement
		{
			get => _fourthAchievement;
			set => SetValue(ref _fourthAchievement, value);
		}

		public JourneyAchievementViewModel FifthAchievement
		{
			get => _fifthAchievement;
			set => SetValue(ref _fifthAchievement, value);
		}

		public string SuccessesTitle
		{
			get => _successesesTitle;
			set => SetValue(ref _successesesTitle, value);
		}

		#endregion

		#region Life Cycle

		public HearingSuccessesDetailViewModel
		(
			ILocalizationService localizationService,
			IJourneyAchievementsService journeyAchievementService,
			ILocalValueStoreService localValueStoreService,
			IUserTrackingAndFilteringService userTrackingAndFilteringService
		)
		{
			_localizationService = localizationService;
			_journeyAchievementsService = journeyAchievementService;
			_localValueStoreService = localValueStoreService;
			_userTrackingAndFilteringService = userTrackingAndFilteringService;

			InitSuccesses();

			var title = Resources.AppResources.TitleHearingSuccesses;
			Title = title;

			var subTitle = Resources.AppResources.HearingSuccessesSubTitle;
			SuccessesTitle = subTitle;
		}

		/// <summary>
		/// Each tile asks the service for the view model of one achievement level, in the order
		/// Newby, Beginner, Advanced, Professional, Expert; the tiles are built once and not
		/// refreshed on later navigation.
		/// </summary>
		private void InitSuccesses()
		{
			FirstAchievement = _journeyAchievementsService.GetAchievementViewModelsForAchievementFlag(AchievementsReachedFlags.Newby);
			SecondAchievement = _journeyAchievementsService.GetAchievementViewModelsForAchievementFlag(AchievementsReachedFlags.Beginner);
			ThirdAchievement = _journeyAchievementsService.GetAchievementViewModelsForAchievementFlag(AchievementsReachedFlags.Advanced);
			FourthAchievement = _journeyAchievementsService.GetAchievementViewModelsForAchievementFlag(AchievementsReachedFlags.Professional);
			FifthAchievement = _journeyAchievementsService.GetAchievementViewModelsForAchievementFlag(AchievementsReachedFlags.Expert);
		}

		#endregion

		#region INavigateable

		public async void NavigatedTo(BaseNavigationArgs arg)
		{
		}

		public void NavigateFrom(BaseNavigationArgs arg)
		{
			TrackMyAchivements();
		}

		#endregion

		#region Tracking

		public void TrackMyAchivements()
		{
			var savedAchievementFlag = _localValueStoreService.ReadIntValue(JourneyAchievementKey);
			// A missing stored value becomes 0; the int is cast to the enum, and its ToString
			// gives the matching member name, or the number as text when no member matches.
			var achievementReached = (AchievementsReachedFlags) (savedAchievementFlag ?? 0);

			var contextData = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackableMyAchievements.BadgeLevel, achievementReached.ToString())
				.Build();
			var trackableAction = new TrackableActionBuilder()
				.WithId(TrackableMyAchievements.MyAchievementsId)
				.WithContextData(contextData)
				.Build();

			// Sent through Track on every navigation away from the page.
			_userTrackingAndFilteringService.Track(trackableAction);
		}

		#endregion
	}
}
