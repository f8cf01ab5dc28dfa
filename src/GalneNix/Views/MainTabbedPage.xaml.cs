/*
 * Builds the main tab bar from view models resolved out of the app's Autofac container, pairing
 * each one with a page from the view resolver. The constructor resolves the services, subscribes
 * to the journey-started event and fills the tabs. When that event fires, the tabs are rebuilt
 * only if prefitting mode is inactive while a prefitting tab is still shown. Tab changes update
 * the title and call NavigateFrom/NavigatedTo on the bound view models, adding each reached one to
 * the navigation stack.
 */
using GalneNix.ViewModels;
using GalneNix.Models;
using Autofac;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using System.Linq;
using Xamarin.Forms;
using GalneNix.Services;
using System.Collections.Generic;
using System;

namespace GalneNix.Views
{
    public partial class MainTabbedPage : TabbedPage
    {
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly IJourneyService _journeyService;
        private readonly IHearingDeviceService _hearingDeviceService;

        public MainTabbedPage(MainTabbedPageArgs mainTabbedPageArgs)
        {
            InitializeComponent();

            _navigationService = GetContainer().Resolve<INavigationService<PropertyChangedHandlerBase>>();
            _journeyDataService = GetContainer().Resolve<IJourneyDataService>();
            _journeyService = GetContainer().Resolve<IJourneyService>();
            _hearingDeviceService = GetContainer().Resolve<IHearingDeviceService>();
            RegisterJourneyStarted();
            PopulateTabs(mainTabbedPageArgs);
        }

        private void RegisterJourneyStarted()
        {
            // Removing before adding keeps a single subscription of this handler even if the
            // method runs again on the same instance.
            _journeyDataService.JourneyStarted -= OnJourneyStarted;
            _journeyDataService.JourneyStarted += OnJourneyStarted;
        }

        async void OnJourneyStarted(object sender, EventArgs arg)
        {
            // Despite its name, this is true when prefitting mode is not active.
            var isPrefitting = !await _journeyService.IsPrefittingModeActiveAsync();
            var masterPageItems = Children;
            var replaceLoginViewModel = IsTypeOfPageNeedsToBeReplaced(masterPageItems, isPrefitting, typeof(PrefittingHearingSuccessViewModel));
            var replaceTermsAndConditionsViewModel = IsTypeOfPageNeedsToBeReplaced(masterPageItems, isPrefitting, typeof(PrefittingHearingAidViewModel));
            // Rebuild only when prefitting is off and a tab bound to either prefitting view model
            // is still present.
            if(!(replaceLoginViewModel || replaceTermsAndConditionsViewModel))
                return;

            var isjourneyDeactivated = !(await _journeyService.IsJourneyEnabledAsync());
            var isJourneyActivatedBeforeBackgroundTask = await _journeyService.IsPrefittingModeActiveAsync();
            PopulateTabs(new MainTabbedPageArgs(isjourneyDeactivated, isJourneyActivatedBeforeBackgroundTask));
            // Cleared so the next tab change does not call NavigateFrom on a view model from the
            // discarded tabs.
            _lastTab = null;
            GoToTab(1);
        }

        private static bool IsTypeOfPageNeedsToBeReplaced(IList<Page> masterPageItems, bool isPrefittingInactive, Type typeOfPage)
        {
            // Compares exact runtime types, so subclasses of typeOfPage do not match.
            var viewModelContainsPrefittingViewModel = masterPageItems.FirstOrDefault(item => item.BindingContext.GetType() == typeOfPage) != null;
            return isPrefittingInactive && viewModelContainsPrefittingViewModel;
        }

        private static IContainer GetContainer()
        {
            return AppContainer.Container;
        }

        public void GoToTab(int index)
        {
            // An out-of-range index is also ignored, which leaves the current tab unchanged.
            if (Children == null || !Children.Any())
                return;

            var tab = Children.ElementAtOrDefault(index);
            if (tab != null)
                CurrentPage = tab;
        }

        void PopulateTabs(MainTabbedPageArgs mainTabbedPageArgs)
        {
            // Tabs are ordered as they are added. With the journey active they are success,
            // hearing aid, audiologist and more info, so index 1 is the hearing aid tab. With it
            // deactivated they are hearing aid, audiologist and more info, so index 1 is the
            // audiologist tab.
            Children.Clear();

            if (!mainTabbedPageArgs.JourneyDeactived) HandleJourneyIsActivated(mainTabbedPageArgs);

            AddHearingAidPage(mainTabbedPageArgs);
            AddChildren<AudiologistViewModel>();
            AddChildren<MoreInfoPageViewModel>();
            GoToTab(1);
        }

        void AddHearingAidPage(MainTabbedPageArgs tabbedPageArgs)
        {
            if (tabbedPageArgs.IsPrefitting)
                AddChildren<PrefittingHearingAidViewModel>();
            else
            {
                // Outside prefitting, the remote-fitting flag chooses between the device tab and
                // the other-hearing-aid tab.
                if (_hearingDeviceService.RemoteFittingEnabled)
                    AddChildren<DeviceViewModel>();
                else
                    AddChildren<OtherHearingAidViewModel>();
            }
        }

        private void HandleJourneyIsActivated(MainTabbedPageArgs mainTabbedPageArgs)
        {
            if (mainTabbedPageArgs.IsPrefitting)
                AddChildren<PrefittingHearingSuccessViewModel>();
            else
                AddChildren<HearingSuccessViewModel>();
        }

        void AddChildren<TViewModel>() where TViewModel : BaseViewModel
        {
            var container = GetContainer();

            var vm = container.Resolve<TViewModel>();
            // The view resolver supplies the page for the view model, and its binding context is
            // set explicitly before it is added to the tabs.
            var page = (Page)container.Resolve<IResolveViewForViewModelService>().CreateForViewModel<Page, BaseViewModel>(vm);
            page.BindingContext = vm;

            Children.Add(page);
        }

        /// <summary>
        /// View model of the last tab that received NavigatedTo; it gets NavigateFrom when another
        /// tab is shown.
        /// </summary>
        private INavigateable _lastTab;

        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            if (CurrentPage == null)
                return;

            Title = CurrentPage.Title;
            OnNavigated();
        }

        void OnNavigated()
        {
            if (_lastTab != null)
                _lastTab.NavigateFrom(null);

            var nav = CurrentPage.BindingContext as INavigateable;
            // Pages whose binding context isn't INavigateable skip the calls below and leave
            // _lastTab unchanged.
            if (nav == null)
                return;

            nav.NavigatedTo(null);
            _lastTab = nav;

            // Each navigated-to tab view model is added to the navigation service's stack.
            _navigationService.AddToNavigationStack(_lastTab as BaseViewModel);
        }
    }
}
