/*
 * Shows a care provider's shop and contact details, the assigned employee's profile and
 * achievement badge, and an unread-chat badge, all taken from journey data that is fetched
 * asynchronously. The constructor creates the commands, starts a first load through InitHcp
 * without waiting for it, and subscribes to journey-data change events. A change event updates the
 * chat badge at once but only flags a full refresh as pending. That refresh runs on the main
 * thread the next time the page is navigated to or from. Phone calls, map launches and watched
 * videos are reported to the user-tracking service as actions under one HCP action id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Xamarin.Forms;
using GalneNix.Resources;
using System.Collections.Generic;
using GalneNix.Services;
using GalneNix.Extensions;
using System.Net;
using Telravio.Core;
using Telravio.Core.Logging;
using Telravio.Core.MVVM.Services;
using GalneNix.Messages;
using GalneNix.Models;
using GalneNix.Enums;
using System.Globalization;
using Telravio.Core.Patterns;
using GalneNix.Builder;
using GalneNix.Exceptions;
using System.Threading.Tasks;
using GalneNix.Models.UserTacking;
using Telravio.Core.Navigation;
using Telravio.Core.MVVM;

namespace GalneNix.ViewModels
{
    public class AudiologistViewModel : BaseBadgeViewModel, INavigateable
    {
        /// <summary>
        /// Icon file names for achievement levels, picked in GetImageFromLevel: EXPERT gets gold,
        /// PROFESSIONAL silver and PROVIDER bronze.
        /// </summary>
        private const string GoldIcon = "gamification_gold.png";
        private const string SilverIcon = "gamification_silver.png";
        private const string BronzeIcon = "gamification_bronze.png";

        private readonly IPhoneCallService _phoneCallService;
        private readonly IDataService _dataService;
        private readonly ICultureService _cultureService;
        private readonly IInteractionsBackendService _interactionBackendService;
        private readonly IDateTimeService _dateTimeService;
        private readonly IDeviceCultureService _deviceCultureInfoService;
        private readonly IAlertMessageService _alertMessageService;

        private readonly ICommandFactoryService _commandFactoryService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly ILocalizationService _localizationService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly IUserTrackingAndFilteringService _userTrackingService;
        private readonly IEmployeeService _employeeService;


        /// <summary>
        /// Rebuilt from the employee record each time UpdateEmployeeDataForUi gets one.
        /// </summary>
        private FitterWidgetViewModel _fitterWidgetViewModel;
        /// <summary>
        /// Stays null until UpdateHcpUI receives journey data with a provider, so the phone and
        /// selection commands return early before the first successful load.
        /// </summary>
        private HCP _hcp;
        /// <summary>
        /// Converted opening-hour entries for the current culture; OpeningHoursWeekDays is built
        /// from this list in the same order, one label per entry.
        /// </summary>
        private List<OpeningHourLocal> _hours;

        /// <summary>
        /// Set to UpdatePending by the journey change event and cleared by HandlePendingUiUpdate
        /// just before it schedules a refresh.
        /// </summary>
        private UiUpdateRequestStatus _uiUpdateRequestStatus;

        #region Public Members

        public ICommand PhoneCallCommand { get; protected set; }

        public ICommand ChatCommand { get; protected set; }

        public ICommand NavigationCommand { get; protected set; }

        public ICommand SelectedCommand { get; protected set; }

        public FitterWidgetViewModel FitterWidgetViewModel
        {
            get { return _fitterWidgetViewModel; }
            set { SetValue(ref _fitterWidgetViewModel, value); }
        }

        #endregion

        /// <summary>
        /// Stores the services, then creates the commands before starting the data load, so
        /// bindings find working commands while the data is still loading.
        /// </summary>
        [SuppressMessage("ReSharper", "ParameterHidesMember")]
        public AudiologistViewModel(
            IPhoneCallService phoneCallService,
            IDataService dataService,
            ICultureService cultureService,
            IInteractionsBackendService interactionsBackendService,
            IDateTimeService dateTimeService,
            IDeviceCultureService deviceCultureInfoService,
            ICommandFactoryService commandFactoryService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            IAlertMessageService alertMessageService,
            ILocalizationService localizationService,
            IUserTrackingAndFilteringService userTrackingService,
            IJourneyDataService journeyDataService,
            IEmployeeService employeeService)
        {
            _employeeService = employeeService;
            _userTrackingService = userTrackingService;
            _localizationService = localizationService;
            _navigationService = navigationService;
            _commandFactoryService = commandFactoryService;

            _phoneCallService = phoneCallService;
            _dataService = dataService;
            _cultureService = cultureService;
            _interactionBackendService = interactionsBackendService;
            _dateTimeService = dateTimeService;
            _deviceCultureInfoService = deviceCultureInfoService;
            _alertMessageService = alertMessageService;
            _journeyDataService = journeyDataService;

            InitCommands();

            Title = AppResources.CaptionAudiologist;
            // InitHcp is async void, so the constructor returns before the data arrives; the bound
            // properties fill in later through change notifications.
            InitHcp();
            RegisterForJourneyDataChange();
        }

        private void RegisterForJourneyDataChange()
        {
            // Removing the handler before adding it keeps it from being subscribed twice if this
            // runs again on the same instance.
            _journeyDataService.JourneyDataChanged -= JourneyDataChangeEvent;
            _journeyDataService.JourneyDataChanged += JourneyDataChangeEvent;
        }

        /// <summary>
        /// Only the unread-chat count is applied here; the other bound fields wait until a
        /// navigation calls HandlePendingUiUpdate.
        /// </summary>
        private void JourneyDataChangeEvent(
            object sender,
            Journey journey)
        {
            BadgeCount = journey.UnreadChatInteractions;
            // The badge object is first built in UpdateHcpUI, so before the first load only
            // BadgeCount is stored; it is read when the badge is built.
            if (ChatBadgeViewModel != null)
            {
                ChatBadgeViewModel.BadgeText = GetCurrentBadgeCount();
            }
            _uiUpdateRequestStatus = UiUpdateRequestStatus.UpdatePending;
        }

        /// <summary>
        /// Runs at most one refresh per pending flag. The flag is cleared before the refresh is
        /// scheduled, so a second navigation does not queue another one, while a change event
        /// arriving later sets it again for the next navigation.
        /// </summary>
        private void HandlePendingUiUpdate()
        {
            if (_uiUpdateRequestStatus != UiUpdateRequestStatus.UpdatePending)
            {
                return;
            }

            _uiUpdateRequestStatus = UiUpdateRequestStatus.NoUpdatePending;

            // The refresh sets bound properties, and NavigateFrom reaches this method from a
            // thread-pool task, so the work is moved onto the main thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await UpdateHcpUiFromJourneyData();
            });
        }

        /// <summary>
        /// Shared by the first load and every pending refresh; when no journey data comes back, it
        /// only logs and leaves the current UI values as they are.
        /// </summary>
        private async Task UpdateHcpUiFromJourneyData()
        {
            Maybe<JourneyData> journey = await _journeyDataService.GetJourneyDataAsync();

            if (!journey)
            {
                Log.Error("Got invalid journey data");
                return;
            }
            JourneyData journeyData = journey.Object;
            UpdateHcpUI(journeyData);
        }

        #region private methods
        private void InitCommands()
        {
            InitPhoneCommand();

            // The command parameter is ignored; the map opens whatever AddressText holds at the
            // time the command runs.
            NavigationCommand = new Command(param =>
            {
                LaunchMapApp(AddressText);
            });

            // The parameter must be a boxed int holding an opening-hours entry Id. Each entry with
            // that Id writes its text, so the last match wins. With no match, the current text
            // stays.
            SelectedCommand = new Command(choiceId =>
            {
                // _hours is built from the provider's opening hours in UpdateHcpUI, so this guard
                // keeps the loop from running before that list exists.
                if (_hcp == null || _hcp.OpeningHours == null)
                {
                    return;
                }

                foreach (OpeningHourLocal h in _hours)
                {
                    if (h.Id == (int)choiceId)
                    {
                        OpeningHoursText = h.Text;
                    }
                }
            });

            InitChatCommand();
        }

        void InitPhoneCommand()
        {
            var command = _commandFactoryService.Create(OnPhoneCallInitiated);
            PhoneCallCommand = command;
        }

        /// <summary>
        /// Dials the provider, tracks the attempt, shows an alert when the dialer was not reached,
        /// and posts a call interaction to the backend.
        /// </summary>
        private void OnPhoneCallInitiated()
        {
            if (_hcp == null || _hcp.Phone == null)
            {
                return;
            }
            // String.Replace swaps every occurrence of Constants.CountryCodeJapan in the stored
            // number for "0" before the number goes to the dialer.
            string phoneNumber = _hcp.Phone.Replace(Constants.CountryCodeJapan, "0");
            PhoneCallResult phoneCallResult = _phoneCallService.LaunchDialer(phoneNumber);
            // The call is tracked whether or not the dialer was reached; ReachedTarget only picks
            // the data-set value that gets recorded.
            TrackPhoneCall(phoneCallResult);

            if (!phoneCallResult.ReachedTarget)
            {
                _alertMessageService.ShowInfoAlert(AppResources.TextTelephonyNotSupported);
            }

            // The interaction is posted even when the dialer failed. BackendException and
            // WebException are logged and swallowed; any other exception propagates out of the
            // command.
            try
            {
                _interactionBackendService.PostCallInteraction();
            }
            catch (BackendException e)
            {
                Log.Exception(e);
            }
            catch (WebException e)
            {
                Log.Exception(e);
            }
        }

        private void TrackPhoneCall(PhoneCallResult phoneCallResult)
        {
            // Data-set value for the phone-call context, chosen from whether the dialer reached
            // its target.
            string reachedValue =
                TrackableHCPInteraction.PhoneCallReachedDataSetIdForReached(phoneCallResult.ReachedTarget);
            TrackableActionContextData phoneCallContextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableHCPInteraction.PhoneCallDataSetId, reachedValue)
                .WithId(TrackableHCPInteraction.PhoneCallDataSetId)
                .Build();
            TrackActionWithContextData(phoneCallContextData);
        }

        /// <summary>
        /// Shared by phone-call, navigation and video tracking despite the parameter's name; every
        /// action carries the HCP id and the given context.
        /// </summary>
        private void TrackActionWithContextData(TrackableActionContextData phoneCallContextData)
        {
            TrackableAction action = new TrackableActionBuilder()
                .WithId(TrackableHCPInteraction.HCPId)
                .WithContextData(phoneCallContextData)
                .WithTrackOnce(TrackOnceType.OnceForContextData)
                .Build();
            _userTrackingService.Track(action);
        }

        void InitChatCommand()
        {
            // A new ChatViewModel is created on each execution, so every chat navigation starts
            // from a fresh view model.
            Action navigateToChat = () =>
            {
                var chatViewModel = CreateViewModel<ChatViewModel>();
                _navigationService.Navigate(chatViewModel);
            };
            var command = _commandFactoryService.Create(navigateToChat);
            ChatCommand = command;
        }

        /// <summary>
        /// A null, empty or whitespace-only place returns before anything is tracked or opened.
        /// Otherwise navigation is tracked before the platform is checked.
        /// </summary>
        public void LaunchMapApp(string place)
        {
            if (String.IsNullOrWhiteSpace(place))
            {
                return;
            }

            TrackNavigation();

            string placeCopy = place;
            // iOS and Android encode with WebUtility.UrlEncode, and Windows with
            // Uri.EscapeDataString. For example, "1 Main St" becomes "1+Main+St" in the first case
            // and "1%20Main%20St" in the second. Other platforms match no case, so nothing opens,
            // though the action was already tracked.
            switch (Xamarin.Forms.Device.OS)
            {
                case TargetPlatform.iOS:
                    Xamarin.Forms.Device.OpenUri(new Uri(String.Format("http://maps.apple.com/?q={0}", WebUtility.UrlEncode(placeCopy))));
                    break;
                case TargetPlatform.Android:
                    Xamarin.Forms.Device.OpenUri(new Uri(String.Format("geo:0,0?q={0}", WebUtility.UrlEncode(placeCopy))));
                    break;
                case TargetPlatform.WinPhone:
                case TargetPlatform.Windows:
                    Xamarin.Forms.Device.OpenUri(new Uri(String.Format("bingmaps:?where={0}", Uri.EscapeDataString(placeCopy))));
                    break;
            }
        }

        private void TrackNavigation()
        {
            // Unlike the phone call, the data-set value here is fixed, so every map launch records
            // the same context.
            TrackableActionContextData navigationContextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableHCPInteraction.NavigationDataSetId,
                             TrackableHCPInteraction.NavigationDataSetValue)
                .WithId(TrackableHCPInteraction.NavigationDataSetId)
                .Build();
            TrackActionWithContextData(navigationContextData);
        }

        public void TrackWatchedVideo(WatchedVideo video)
        {
            // Encodes the video lengths into one pipe-separated value; a total of 120 and 45
            // watched gives "0|HCP|120|45". Unlike phone and navigation tracking, the context is
            // built without an id.
            var value = $"0|HCP|{video.LengthTotal}|{video.LengthWatched}";

            TrackableActionContextData navigationContextData = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackableVideo.DataKey, value)
                .Build();
            Log.Message("HCP Video: " + value);
            TrackActionWithContextData(navigationContextData);
        }

        /// <summary>
        /// Async void wrapper that lets the constructor start the first load without awaiting it.
        /// </summary>
        private async void InitHcp()
        {
            await UpdateHcpUiFromJourneyData();
        }

        /// <summary>
        /// Returns and keeps the previous values if the journey data, its customer or its provider
        /// is null. The employee load it starts is not awaited, so employee fields can arrive after
        /// the provider fields.
        /// </summary>
        private void UpdateHcpUI(JourneyData journeyData)
        {
            if (journeyData == null || journeyData.JourneyCustomer == null || journeyData.JourneyCustomer.Hcp == null)
            {
                return;
            }
            UpdateEmployeeDataForUi();

            _hcp = journeyData.JourneyCustomer.Hcp;
            // _hours must be assigned before CreateOpeningHoursWeekDays runs, because that method
            // reads it.
            _hours = OpeningHoursHelper.ConvertEntries(_hcp.OpeningHours, _cultureService.GetCurrentCultureInfo());
            OpeningHoursWeekDays = CreateOpeningHoursWeekDays();

            AddressText = _hcp.Address != null ? _hcp.Address.FullAddress : string.Empty;
            IsAddressVisible = !string.IsNullOrEmpty(AddressText);

            // Visibility follows whether the provider has opening hours at all, not whether the
            // conversion produced any entries.
            IsOpeningHoursVisible = _hcp.OpeningHours != null;
            IsShopDetailVisible = IsAddressVisible || IsOpeningHoursVisible;

            // Looks for today among the weekday labels. A negative result clears the opening-hours
            // text, and that negative index is still assigned below, leaving no day selected.
            int dayNameIndex = _dateTimeService.GetCurrentDayOfWeekIndex(OpeningHoursWeekDays,
                                                                         _cultureService.GetCurrentCultureInfo());
            if (dayNameIndex < 0)
            {
                OpeningHoursText = "";
            }
            OpeningHoursSelectedIndex = dayNameIndex;

            HcpImageUri = _hcp.LogoMediaItem != null && _hcp.LogoMediaItem.Url != null
                              ? _hcp.LogoMediaItem.Url
                              : null;
            IsHcpImageVisible = !string.IsNullOrEmpty(HcpImageUri);

            ShopVideoUrl = _hcp.ShopVideo != null && _hcp.ShopVideo.Url != null ? _hcp.ShopVideo.Url : null;
            IsShopVideoVisible = !string.IsNullOrEmpty(ShopVideoUrl);

            IsPhoneCallEnabled = !string.IsNullOrEmpty(_hcp.Phone);

            // A new badge view model replaces the old one on every refresh, built from this count.
            BadgeCount = journeyData.UnreadChatInteractions;

            ChatBadgeViewModel = new BadgeViewModelBuilder()
                .WithText(GetCurrentBadgeCount())
                .Build();
        }

        /// <summary>
        /// Counts of zero or below give null so the badge shows no text; 3 gives "3".
        /// </summary>
        private string GetCurrentBadgeCount()
        {
            return BadgeCount <= 0 ? null : BadgeCount.ToString();
        }

        /// <summary>
        /// Async void and not awaited by UpdateHcpUI. When no employee comes back, it logs and
        /// leaves the name, avatar, widget and achievement fields unchanged.
        /// </summary>
        private async void UpdateEmployeeDataForUi()
        {
            Maybe<Employee> employeeMaybe = await _employeeService.GetEmployeeAsync();
            if (!employeeMaybe)
            {
                Log.Error("Could not retrieve employee");
                return;
            }
            Employee employee = employeeMaybe.Object;
            NameText = employee.GetFullName();
            EmployeeImageUri = employee.GetAvatarImageUrl();
            BuildFitterWidgetViewModel(employee);
            AchievementLevelTitle = GetTitleFromLevel(employee.AchievementLevel);
            // GetImageFromLevel returns a file name or null, which is turned into an ImageSource
            // through Xamarin.Forms' string conversion.
            AchievementLevelImage = (ImageSource)GetImageFromLevel(employee.AchievementLevel);
        }

        private void BuildFitterWidgetViewModel(Employee employee)
        {
            FitterWidgetViewModel = new FitterWidgetViewModelBuilder()
                .WithFitterImageUri(employee.GetAvatarImageUrl())
                .WithFitterName(employee.GetFullName())
                .Build();
        }

        /// <summary>
        /// NONE gives an empty title and an unknown level gives null; the three ranked levels map
        /// to their localized titles.
        /// </summary>
        private static string GetTitleFromLevel(AchievementLevels level)
        {
            switch (level)
            {
                case AchievementLevels.NONE:
                    return string.Empty;
                case AchievementLevels.EXPERT:
                    return AppResources.AchievementExpertTitle;
                case AchievementLevels.PROFESSIONAL:
                    return AppResources.AchievementProfessionalTitle;
                case AchievementLevels.PROVIDER:
                    return AppResources.AchievementProviderTitle;
                default:
                    return null;
            }
        }

        /// <summary>
        /// NONE and unknown levels give null, so no achievement image is set for them.
        /// </summary>
        private static string GetImageFromLevel(AchievementLevels level)
        {
            switch (level)
            {
                case AchievementLevels.NONE:
                    return null;
                case AchievementLevels.EXPERT:
                    return GoldIcon;
                case AchievementLevels.PROFESSIONAL:
                    return SilverIcon;
                case AchievementLevels.PROVIDER:
                    return BronzeIcon;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds one short weekday label per opening-hours entry, in the order of _hours, using
        /// the device language. For example, Monday in English gives "Monday", shortened to "Mo".
        /// </summary>
        private IList<String> CreateOpeningHoursWeekDays()
        {
            var openingHoursWeekDays = new List<String>();
            try
            {
                // Building a CultureInfo from the device language can throw for a name the
                // platform does not know; the catch block then labels the days from their
                // DayOfWeek names.
                var deviceCulture = new CultureInfo(_deviceCultureInfoService.DeviceLanguage);

                foreach (OpeningHourLocal h in _hours)
                {
                    string fullDayName = deviceCulture.DateTimeFormat.GetDayName(h.Day);
                    // Names longer than one character are cut to their first two characters;
                    // shorter names are kept whole.
                    openingHoursWeekDays.Add(fullDayName.Length > 1 ? fullDayName.Substring(0, 2) : fullDayName);
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                foreach (OpeningHourLocal h in _hours)
                {
                    // Fallback labels come from the enum names, so Tuesday gives "Tu" whatever the
                    // device language is.
                    openingHoursWeekDays.Add(h.Day.ToString().Length > 1 ? h.Day.ToString().Substring(0, 2) : h.Day.ToString());
                }
            }
            return openingHoursWeekDays;
        }
        #endregion


        #region Model Properties
        private string _addressText;

        private string _openingHoursText;

        private ImageSource _achievementLevelImage;

        private string _achievementLevelTitle;

        private string _nameText;

        private string _hcpImageUri;

        private string _employeeImageUri;

        private string _shopVideoUrl;

        private bool _isHcpImageVisible;

        private bool _isOpeningHoursVisible;

        private bool _isAddressVisible;

        private bool _isShopDetailVisible;

        private bool _isShopVideoVisible;

        private bool _isPhoneCallEnabled;

        private IList<String> _openingHoursWeekDays;
        /// <summary>
        /// -1 means no day is selected until UpdateHcpUI assigns today's index.
        /// </summary>
        private int _openingHoursSelectedIndex = -1;
        /// <summary>
        /// Starting height, used until OnViewAppearing computes one from the view width.
        /// </summary>
        private int _videoHeight = 100;
        private BadgeViewModel _chatBadgeViewModel;

        public string AddressText
        {
            get { return _addressText; }
            set { SetValue(ref _addressText, value); }
        }

        public string OpeningHoursText
        {
            get { return _openingHoursText; }
            set { SetValue(ref _openingHoursText, value); }
        }

        public ImageSource AchievementLevelImage
        {
            get
            {
                return _achievementLevelImage;
            }
            set { SetValue(ref _achievementLevelImage, value); }
        }

        public string AchievementLevelTitle
        {
            get { return _achievementLevelTitle; }
            set { SetValue(ref _achievementLevelTitle, value); }
        }

        public string NameText
        {
            get { return _nameText; }
            set { SetValue(ref _nameText, value); }
        }

        public string HcpImageUri
        {
            get { return _hcpImageUri; }
            set { SetValue(ref _hcpImageUri, value); }
        }

        public string EmployeeImageUri
        {
            get { return _employeeImageUri; }
            set { SetValue(ref _employeeImageUri, value); }
        }

        public string ShopVideoUrl
        {
            get { return _shopVideoUrl; }
            set { SetValue(ref _shopVideoUrl, value); }
        }

        public bool IsHcpImageVisible
        {
            get { return _isHcpImageVisible; }
            set { SetValue(ref _isHcpImageVisible, value); }
        }

        public bool IsOpeningHoursVisible
        {
            get { return _isOpeningHoursVisible; }
            set { SetValue(ref _isOpeningHoursVisible, value); }
        }

        public bool IsAddressVisible
        {
            get { return _isAddressVisible; }
            set { SetValue(ref _isAddressVisible, value); }
        }

        public bool IsShopDetailVisible
        {
            get { return _isShopDetailVisible; }
            set { SetValue(ref _isShopDetailVisible, value); }
        }

        public bool IsShopVideoVisible
        {
            get { return _isShopVideoVisible; }
            set { SetValue(ref _isShopVideoVisible, value); }
        }

        public bool IsPhoneCallEnabled
        {
            get { return _isPhoneCallEnabled; }
            set { SetValue(ref _isPhoneCallEnabled, value); }
        }

        public IList<String> OpeningHoursWeekDays
        {
            get { return _openingHoursWeekDays; }
            set { SetValue(ref _openingHoursWeekDays, value); }
        }

        public int OpeningHoursSelectedIndex
        {
            get { return _openingHoursSelectedIndex; }
            set { SetValue(ref _openingHoursSelectedIndex, value); }
        }

        public int VideoHeight
        {
            get
            {
                return _videoHeight;
            }
            set
            {
                SetValue(ref _videoHeight, value);
            }
        }

        public BadgeViewModel ChatBadgeViewModel
        {
            get { return _chatBadgeViewModel; }
            set { SetValue(ref _chatBadgeViewModel, value); }
        }

        #endregion

        #region INavigateable
        /// <summary>
        /// The refresh check runs on the caller's thread, and any refresh it starts is moved to the
        /// main thread.
        /// </summary>
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            HandlePendingUiUpdate();
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
            // The check runs on a thread-pool task, so leaving the page does not wait for it; the
            // refresh still lands on the main thread.
            Task.Run(() =>
            {
                HandlePendingUiUpdate();
            });
        }
        #endregion

        public override void OnViewAppearing(VisualElement view)
        {
            base.OnViewAppearing(view);
            // Width × 0.5625 gives a 16:9 height with a floor of 100, cut to int. For example, a
            // width of 360 gives 202.5, which becomes 202, and a width of 100 gives 56.25, which
            // is raised to 100.
            VideoHeight = (int)Math.Max(100d, view.Width * 0.5625);
        }
    }
}
