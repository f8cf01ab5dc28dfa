using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// The drawer of the main screen (Android and every platform but iOS). Its menu lists the same
    /// screens as the tabs of MainTabbedPage: the journey screen (unless the journey is off), the
    /// hearing-aid screen, the audiologist and more info. Selecting an entry shows its page as
    /// DetailPage (one page per entry, kept), tells the screens left and entered, and closes the
    /// menu. The menu is filled once the journey state is known; until then it is empty.
    /// </summary>
    public class MainDrawerPageViewModel : ViewWithTitleViewModel
    {
        /// <summary>
        /// The entry selected after filling the menu: the hearing-aid screen when the journey
        /// entry comes first, as on the tabs.
        /// </summary>
        private const int InitialItemIndex = 1;

        private readonly IJourneyService _journeyService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly IHearingDeviceService _hearingDeviceService;
        private readonly IAppInfoService _appInfoService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly IBrandService _brandService;
        private readonly IResolveViewForViewModelService _resolveViewForViewModelService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly Dictionary<MasterPageItem, Page> _detailPages = new Dictionary<MasterPageItem, Page>();

        private MasterPageViewModel _masterPageViewModel;
        private Page _detailPage;
        private bool _isMenuPresented;
        private INavigateable _lastDetailViewModel;

        public MainDrawerPageViewModel(IJourneyService journeyService,
            IJourneyDataService journeyDataService,
            IHearingDeviceService hearingDeviceService,
            IAppInfoService appInfoService,
            ICommandFactoryService commandFactoryService,
            IBrandService brandService,
            IResolveViewForViewModelService resolveViewForViewModelService,
            INavigationService<PropertyChangedHandlerBase> navigationService)
        {
            _journeyService = journeyService;
            _journeyDataService = journeyDataService;
            _hearingDeviceService = hearingDeviceService;
            _appInfoService = appInfoService;
            _commandFactoryService = commandFactoryService;
            _brandService = brandService;
            _resolveViewForViewModelService = resolveViewForViewModelService;
            _navigationService = navigationService;

            ToggleMenuCommand = new Command(() => IsMenuPresented = !IsMenuPresented);
            MasterPageViewModel = CreateMasterPageViewModel(new List<MasterPageItem>());

            _journeyDataService.JourneyStarted -= OnJourneyStarted;
            _journeyDataService.JourneyStarted += OnJourneyStarted;

            PopulateMenu();
        }

        public MasterPageViewModel MasterPageViewModel
        {
            get { return _masterPageViewModel; }
            private set { SetValue(ref _masterPageViewModel, value); }
        }

        /// <summary>
        /// The page of the selected entry; MainDrawerPage shows it as its Detail.
        /// </summary>
        public Page DetailPage
        {
            get { return _detailPage; }
            private set { SetValue(ref _detailPage, value); }
        }

        public bool IsMenuPresented
        {
            get { return _isMenuPresented; }
            set { SetValue(ref _isMenuPresented, value); }
        }

        public ICommand ToggleMenuCommand { get; private set; }

        /// <summary>
        /// Fills the menu for the current journey state. Errors are logged and leave the menu as
        /// it was.
        /// </summary>
        public async Task PopulateMenuAsync()
        {
            bool isJourneyDeactivated;
            bool isPrefitting;
            try
            {
                isJourneyDeactivated = !await _journeyService.IsJourneyEnabledAsync();
                isPrefitting = await _journeyService.IsPrefittingModeActiveAsync();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                return;
            }

            var completion = new TaskCompletionSource<bool>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    ShowMenu(isJourneyDeactivated, isPrefitting);
                }
                catch (Exception e)
                {
                    Log.Exception(e);
                }
                completion.SetResult(true);
            });
            await completion.Task;
        }

        private async void PopulateMenu()
        {
            await PopulateMenuAsync();
        }

        private void ShowMenu(bool isJourneyDeactivated, bool isPrefitting)
        {
            var masterPageItems = new List<MasterPageItem>();

            if (!isJourneyDeactivated)
            {
                masterPageItems.Add(isPrefitting
                    ? CreateItem<PrefittingHearingSuccessViewModel>("ic_menu_journey.png", AppResources.CaptionSuccess)
                    : CreateItem<HearingSuccessViewModel>("ic_menu_journey.png", AppResources.CaptionSuccess));
            }

            if (isPrefitting)
            {
                masterPageItems.Add(CreateItem<PrefittingHearingAidViewModel>("ic_menu_device.png", AppResources.CaptionDevice));
            }
            else if (_hearingDeviceService.RemoteFittingEnabled)
            {
                masterPageItems.Add(CreateItem<DeviceViewModel>("ic_menu_device.png", AppResources.CaptionDevice));
            }
            else
            {
                masterPageItems.Add(CreateItem<OtherHearingAidViewModel>("ic_menu_device.png", AppResources.CaptionDevice));
            }

            masterPageItems.Add(CreateItem<AudiologistViewModel>("ic_menu_audiologist.png", AppResources.CaptionAudiologist));
            masterPageItems.Add(CreateItem<MoreInfoPageViewModel>("ic_menu_more.png", AppResources.MoreSectionName));

            if (MasterPageViewModel != null)
            {
                MasterPageViewModel.SelectedMasterPageItemChanged -= OnSelectedMasterPageItemChanged;
                MasterPageViewModel.Detach();
            }
            _detailPages.Clear();
            _lastDetailViewModel = null;

            MasterPageViewModel = CreateMasterPageViewModel(masterPageItems);
            MasterPageViewModel.SelectedItem = masterPageItems.ElementAtOrDefault(InitialItemIndex) ?? masterPageItems.FirstOrDefault();
        }

        private MasterPageViewModel CreateMasterPageViewModel(IEnumerable<MasterPageItem> masterPageItems)
        {
            return new MasterPageViewModelBuilder()
                .WithMasterPageItems(masterPageItems)
                .WithAppInfoService(_appInfoService)
                .WithCommandFactoryService(_commandFactoryService)
                .WithBrandService(_brandService)
                .WithJourneyDataService(_journeyDataService)
                .WithListenerForSelectedItem(OnSelectedMasterPageItemChanged)
                .Build();
        }

        /// <summary>
        /// The entry is titled like its screen; the given caption stands in while the screen has
        /// no title yet.
        /// </summary>
        private static MasterPageItem CreateItem<TViewModel>(string iconSource, string caption) where TViewModel : BaseViewModel
        {
            var viewModel = CreateViewModel<TViewModel>();
            var title = viewModel is ViewWithTitleViewModel viewWithTitle && !string.IsNullOrEmpty(viewWithTitle.Title)
                ? viewWithTitle.Title
                : caption;

            return new MasterPageItemBuilder()
                .WithViewModel(viewModel)
                .WithImageSource(iconSource)
                .WithSelectedImageSource(iconSource.Replace(".png", "_selected.png"))
                .WithTitle(title)
                .Build();
        }

        private void OnSelectedMasterPageItemChanged(object sender, MasterPageItem selectedItem)
        {
            if (selectedItem == null || selectedItem.ViewModel == null)
            {
                return;
            }

            if (!_detailPages.TryGetValue(selectedItem, out var page))
            {
                page = (Page)_resolveViewForViewModelService.CreateForViewModel<Page, BaseViewModel>(selectedItem.ViewModel);
                page.BindingContext = selectedItem.ViewModel;
                _detailPages[selectedItem] = page;
            }

            Title = selectedItem.Title;
            DetailPage = page;
            IsMenuPresented = false;
            OnNavigated(selectedItem.ViewModel);
        }

        /// <summary>
        /// As on the tabs: the screen left is told first, then the screen entered, which also goes
        /// onto the navigation stack.
        /// </summary>
        private void OnNavigated(BaseViewModel viewModel)
        {
            if (_lastDetailViewModel != null)
            {
                _lastDetailViewModel.NavigateFrom(null);
            }

            var navigateable = viewModel as INavigateable;
            _lastDetailViewModel = navigateable;
            if (navigateable == null)
            {
                return;
            }

            navigateable.NavigatedTo(null);
            _navigationService.AddToNavigationStack(viewModel);
        }

        /// <summary>
        /// When prefitting has ended while a prefitting screen is still in the menu, the menu is
        /// built again.
        /// </summary>
        private async void OnJourneyStarted(object sender, EventArgs args)
        {
            var items = MasterPageViewModel != null ? MasterPageViewModel.MasterPageItems : Enumerable.Empty<MasterPageItem>();
            var showsPrefitting = items.Any(item => item.ViewModel is PrefittingHearingSuccessViewModel || item.ViewModel is PrefittingHearingAidViewModel);
            if (!showsPrefitting)
            {
                return;
            }

            try
            {
                if (await _journeyService.IsPrefittingModeActiveAsync())
                {
                    return;
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
                return;
            }

            await PopulateMenuAsync();
        }
    }
}
