/*
 * Chooses the first page the app shows from flags set through the fluent With methods. Build walks
 * a fixed priority: a pending or mandatory update comes first, then a stored consent check, then
 * offline access or a logged-in connected session, each of which leads to the main navigation
 * page, and anything else falls through to onboarding. View models are resolved from
 * AppContainer.Container. The consent page's accept handler stores the acceptance and swaps
 * navigation to the main page, reusing this builder's flags.
 */
using Autofac;
using static GalneNix.Constants;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Services;
using GalneNix.ViewModels;
using GalneNix.Views;
using Xamarin.Forms;

namespace GalneNix.Builder
{
    public class MainPageBuilder
    {
        private bool _journeyIsDeactivated;
        private bool _isLogged;
        private bool _canAccessOffline;
        private ConnectivityState _connectivityState;
        private bool _needsUpdate;
        private bool _mustUpdate;
        private bool _isPrefittingEnabled;

        public MainPageBuilder WithJourneyIsDeactivated(bool isJourneyDeactivated)
        {
            _journeyIsDeactivated = isJourneyDeactivated;
            return this;
        }

        public MainPageBuilder WithIsPrefittingActivated(bool isPrefittingActivated)
        {
            _isPrefittingEnabled = isPrefittingActivated;
            return this;
        }

        public MainPageBuilder WithUserIsLogged(bool isLogged)
        {
            _isLogged = isLogged;
            return this;
        }

        public MainPageBuilder WithCanAccessOffline(bool canAccessOffline)
        {
            _canAccessOffline = canAccessOffline;
            return this;
        }

        public MainPageBuilder WithConnectivity(ConnectivityState connectivityState)
        {
            _connectivityState = connectivityState;
            return this;
        }

        public MainPageBuilder WithNeedsUpdate(bool needsUpdate)
        {
            _needsUpdate = needsUpdate;
            return this;
        }

        public MainPageBuilder WithMustUpdate(bool mustUpdate)
        {
            _mustUpdate = mustUpdate;
            return this;
        }

        public Page Build()
        {
            // Both update flags are checked before consent and login, so an update screen appears
            // even for a user who has not accepted the terms; the single | evaluates both
            // operands, but the result equals ||.
            if (_needsUpdate | _mustUpdate)
            {
                return UpdatePage();
            }

            // The helper returns false only when terms acceptance is stored as true and firmware
            // acceptance is not; that single case shows the consent page.
            if (!IsTcAcceptedFor322FwUpdate())
            {
                return ShowConsentPage();
            }

            // Any connectivity state other than NotConnected or Connected, or either state without
            // its matching flag, falls through to onboarding.
            if (_connectivityState == ConnectivityState.NotConnected && _canAccessOffline)
            {
                return DefaultNavigationPage();
            }

            if (_connectivityState == ConnectivityState.Connected && _isLogged)
            {
                return DefaultNavigationPage();
            }

            return new OnBoardingPage();
        }

        private Page DefaultNavigationPage()
        {
            // iOS gets the tabbed page carrying the journey and prefitting flags; every other
            // platform gets the drawer page, which receives neither flag.
            if (Xamarin.Forms.Device.OS == TargetPlatform.iOS)
            {
                return new MainTabbedPage(new MainTabbedPageArgs(_journeyIsDeactivated, _isPrefittingEnabled));
            }

            return new MainDrawerPage();
        }

        private Page UpdatePage()
        {
            var updateVm = AppContainer.Container.Resolve<UpdateViewModel>();
            // CanSkip ends up false only when the user is not logged in and the update is
            // mandatory: logged out with _mustUpdate true gives false, and logged out with only
            // _needsUpdate gives true.
            var canSkip = !_isLogged & _mustUpdate;
            updateVm.CanSkip = !canSkip;

            return new UpdatePage(_isLogged)
            {
                BindingContext = updateVm
            };
        }

        Page ShowConsentPage()
        {
            var consentVm = AppContainer.Container.Resolve<ConsentViewModel>();
            // The lambda captures this builder, so OnAccept reads the builder's flags as they are
            // when the user accepts, not as they were when the page was built.
            consentVm.OnAccept += (sender, e) => OnAccept();

            return new ConsentPage
            {
                BindingContext = consentVm
            };
        }

        bool IsTcAcceptedFor322FwUpdate()
        {
            var deviceStore = AppContainer.Container.Resolve<ILocalValueStoreService>();
            // Only a stored true counts; any other result of ReadBoolValue counts as not accepted.
            var isTcAccepted = deviceStore.ReadBoolValue(Constants.LocalValueKey.TermsAndConditionsAcceptance) == true;
            var isFwUpdate322Accepted = deviceStore.ReadBoolValue(Constants.LocalValueKey.FirmwareUpdate322Acceptance) == true;

            var isToShowContentPage = !isTcAccepted || isFwUpdate322Accepted;
            return isToShowContentPage;
        }

        void OnAccept()
        {
            var deviceStore = AppContainer.Container.Resolve<ILocalValueStoreService>();
            // Storing the flag first makes later Build calls skip the consent page, because the
            // check then returns true.
            deviceStore.StoreBoolValue(LocalValueKey.FirmwareUpdate322Acceptance, true);

            var navigationService = AppContainer.Container.Resolve<IPlatformNavigationProvider>();
            // Navigation goes straight to the main page without rechecking connectivity or login.
            navigationService.SetCurrentNavigation(DefaultNavigationPage());
        }
    }
}
