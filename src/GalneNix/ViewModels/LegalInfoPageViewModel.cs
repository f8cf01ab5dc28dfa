/*
 * Builds the legal-information screen as one section of five info buttons: four open content pages
 * and one shows the app version as text. The constructor sets the title and builds the section
 * once. Each navigating button wraps an action in a command from the command factory. When tapped,
 * that action builds an HTML or text page view model and hands it to the navigation service; three
 * of them first look up the customer's country. Each time the page is shown, NavigatedTo records a
 * tracking action.
 */
using System;
using System.Windows.Input;
using Autofac;
using Foundation.Core.BusinessLayer.Configuration;
using Xamarin.Forms;
using BluetoothLE.Core.BusinessLayer.DBManager;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Models;
using GalneNix.Views;

namespace GalneNix.ViewModels
{
    public class LegalInfoPageViewModel : ViewWithTitleViewModel, INavigateable
    {
        /// <summary>
        /// Format pattern for the imprint resource: {0} takes the lowercased customer country code
        /// and {1} the lowercased brand name. For example, country "DE" and brand value Demo give
        /// "GalneNix.Resources.Legal.de.imprint.demo.html".
        /// </summary>
        public const string ImprintHtmlFile = "GalneNix.Resources.Legal.{0}.imprint.{1}.html";
        private readonly IBrandService _brandService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly ICustomerService _customerService;
        private readonly ILocalizationService _localizationService;
        private readonly IAppInfoService _appInfoService;
        private readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;

        /// <summary>
        /// Backing field for the button section. It is assigned once during construction, through
        /// SetValue, so bindings get a change notification.
        /// </summary>
        private InfoButtonSectionViewModel _legalInfoButtonSectionViewModel;
        public InfoButtonSectionViewModel LegalInfoButtonSectionViewModel
        {
            get { return _legalInfoButtonSectionViewModel; }
            set { SetValue(ref _legalInfoButtonSectionViewModel, value); }
        }

        /// <summary>
        /// Every dependency must be stored before InitLegalInfoSection runs. The button factories
        /// read _appInfoService right away, and the button actions capture the other services.
        /// </summary>
        public LegalInfoPageViewModel(IAppInfoService appInfoService, ICustomerService customerService, ILocalizationService localizationService,
            IBrandService brandService, INavigationService<PropertyChangedHandlerBase> navigationService, ICommandFactoryService commandFactoryService
            , IUserTrackingAndFilteringService userTrackingAndFilteringService)
        {
            _customerService = customerService;
            _brandService = brandService;
            _navigationService = navigationService;
            _commandFactoryService = commandFactoryService;
            _appInfoService = appInfoService;
            _localizationService = localizationService;
            _userTrackingAndFilteringService = userTrackingAndFilteringService;

            Title = AppResources.LegalInfoMoreTab;

            // Must stay after the field assignments above. Otherwise CreateAppVersionInfoButton
            // would read a null _appInfoService.
            InitLegalInfoSection();
        }

        private void InitLegalInfoSection()
        {
            var isSiemensApp = _brandService.AppBrand.Equals(Brand.SIEMENS);

            var appInfoInfoButton = CreateAppInfoInfoButton();
            var imprintInfoButton = CreateImprintInfoButton();
            var appversionInfoButton = CreateAppVersionInfoButton();
            var privacyPolicyButton = CreatePrivacyPolicyInfoButton();
            var termsAndConditionsInfoButton = CreateTermsAndConditionsInfoButton();

            // Display order comes from this list, not from the creation order above: app info,
            // imprint, terms, privacy, then version.
            var InfoButtons = new System.Collections.Generic.List<InfoButtonViewModel>
            {appInfoInfoButton, imprintInfoButton, termsAndConditionsInfoButton, privacyPolicyButton, appversionInfoButton};

            // The section is built with an empty title, so only the buttons identify its content.
            LegalInfoButtonSectionViewModel = new InfoButtonSectionViewModelBuilder()
                .WithTitle("")
                .WithInfoButtons(InfoButtons)
                .Build();
        }

        /// <summary>
        /// The customer country is fetched when the button is tapped, not when it is built. A
        /// country that changes after the page was created is therefore still used.
        /// </summary>
        private InfoButtonViewModel CreateTermsAndConditionsInfoButton()
        {
            var termsAndConditionsTitle = AppResources.TitleTermsAndConditions;
            // Assigned to Action, so the async lambda runs as async void. The command returns at
            // the first await, before the country is known and before navigation happens.
            Action success = async () =>
            {
                var country = await _customerService.GetCustomerCountryCodeAsync();
                // The localization service turns the shared resource pattern plus the country into
                // the HTML location that the page builder loads.
                var termsAndConditionsUri = _localizationService.LocalizedHtmlResourceUri(Constants.TermsAndConditionsHtmlFile, country);

                var termsAndConditionsPage = new HtmlContentPageViewModelBuilder()
                    .WithTitle(termsAndConditionsTitle)
                    .WithHtmlFileName(termsAndConditionsUri)
                    .Build();

                _navigationService.Navigate(termsAndConditionsPage);
            };

            ICommand termsAndConditionsCommand = _commandFactoryService.Create (success);

            return new InfoButtonViewModelBuilder()
                .WithTitle(termsAndConditionsTitle)
                .WithImageSource(Constants.TermsAndConditionsInfoButtonImageSource)
                .WithCommand(termsAndConditionsCommand)
                .WithIconTint(Color.Transparent)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build();
        }

        /// <summary>
        /// Follows the same tap-time pattern as the terms button, but uses the privacy HTML pattern
        /// and title.
        /// </summary>
        private InfoButtonViewModel CreatePrivacyPolicyInfoButton()
        {
            var privacyTitle = AppResources.PrivacyTitle;
            Action success = async () =>
            {
                if (AppData.IsAlphaBuild)
                {
                    var deviceManager = AppContainer.Container.Resolve<IDeviceInformationManager>();
                    deviceManager.FirmwareRevision = "8.0";
                }

                var country = await _customerService.GetCustomerCountryCodeAsync();
                var privacyUri = _localizationService.LocalizedHtmlResourceUri(Constants.PrivacyHtmlFile, country);
                var privacyPage = new HtmlContentPageViewModelBuilder()
                    .WithTitle(privacyTitle)
                    .WithHtmlFileName(privacyUri)
                    .Build();

                _navigationService.Navigate(privacyPage);
            };
            ICommand privacyPolicyCommand = _commandFactoryService.Create (success);

            return new InfoButtonViewModelBuilder()
                .WithTitle(privacyTitle)
                .WithImageSource(Constants.PrivacyPolicyInfoButtonImageSource)
                .WithCommand(privacyPolicyCommand)
                .WithIconTint(Color.Transparent)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build ();
        }

        private InfoButtonViewModel CreateAppInfoInfoButton()
        {
            var appInfoButtonTitle = AppResources.UserGuideAppInfoTitle;

            // Runs synchronously with no service lookups. The page shows fixed resource texts for
            // the intended-use title and body.
            Action success = () =>
            {
                var textContentPage = new TextContentPageViewModelBuilder()
                    .WithPageTitle(appInfoButtonTitle)
                    .WithContentTitle(AppResources.IntendedUseTitle)
                    .WithContentText(AppResources.IntendedUseText)
                    .Build();

                _navigationService.Navigate(textContentPage);
            };
            ICommand appInfoCommand = _commandFactoryService.Create(success);

            return new InfoButtonViewModelBuilder()
                .WithTitle(appInfoButtonTitle)
                .WithImageSource(Constants.AppInfoButtonImageSource)
                .WithCommand(appInfoCommand)
                .WithIconTint(Color.Transparent)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build();
        }

        /// <summary>
        /// Unlike terms and privacy, the imprint location is formatted locally with ImprintHtmlFile
        /// instead of going through the localization service.
        /// </summary>
        private InfoButtonViewModel CreateImprintInfoButton()
        {
            var imprintButtonTitle = AppResources.UserGuideImprintTitle;

            Action success = async () =>
            {
                var country = await _customerService.GetCustomerCountryCodeAsync();
                var title = AppResources.UserGuideImprintTitle;
                var brand = _brandService.AppBrand.ToString();
                // Country and brand are lowercased with ToLower, which uses the current culture,
                // before they are inserted into the pattern.
                var htmlUriString = string.Format(ImprintHtmlFile, country.ToLower(), brand.ToLower());
                var contentPage = new HtmlContentPageViewModelBuilder()
                    .WithTitle(title)
                    .WithHtmlFileName(htmlUriString)
                    .Build();

                _navigationService.Navigate(contentPage);
            };
            ICommand imprintCommand = _commandFactoryService.Create(success);

            return new InfoButtonViewModelBuilder()
                .WithTitle(imprintButtonTitle)
                .WithImageSource(Constants.ImprintInfoButtonImageSource)
                .WithCommand(imprintCommand)
                .WithIconTint(Color.Transparent)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build();
        }

        /// <summary>
        /// Builds a command that opens an imprint section page. The page gets this view model's
        /// customer, localization, navigation, command factory and brand services through its
        /// builder.
        /// </summary>
        private ICommand CreateNavigateToImprintCommand()
        {
            Action success = () =>
            {
                var imprintSectionPageVewModel = new ImprintSectionPageViewModelBuilder()
                    .WithCustomerService(_customerService)
                    .WithLocalizationService(_localizationService)
                    .WithNavigationService(_navigationService)
                    .WithCommandFactoryService(_commandFactoryService)
                    .WithBrandService(_brandService)
                    .Build();

                _navigationService.Navigate(imprintSectionPageVewModel);
            };

            return _commandFactoryService.Create(success);
        }

        /// <summary>
        /// This button has no command and is of type RightText, so it only displays text. The
        /// version string is read from _appInfoService.Info.ToString() once, when the view model is
        /// built.
        /// </summary>
        private InfoButtonViewModel CreateAppVersionInfoButton()
        {
            var appVersionButtonTitle = AppResources.UserGuideAppVersiontitle;
            var appInfo = _appInfoService.Info;
            var appVersion = appInfo.ToString ();

            return new InfoButtonViewModelBuilder()
                .WithTitle(appVersionButtonTitle)
                .WithImageSource(Constants.AppVersionInfoButtonImageSource)
                .WithInfoButtonType(InfoButtonType.RightText)
                .WithIconTint(Color.Transparent)
                .WithRightLabelText(appVersion)
                .Build();
        }

        /// <summary>
        /// Runs on every navigation to this page, so each visit records one tracking action.
        /// </summary>
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            TrackEnteredLegalInformation();
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }

        /// <summary>
        /// The action carries only the legal-information id and no context data.
        /// </summary>
        private void TrackEnteredLegalInformation()
        {
            var legalInformationAction = new TrackableActionBuilder()
                .WithId(TrackableLegalInformation.LegalInformationId)
                .Build();
            _userTrackingAndFilteringService.Track(legalInformationAction);
        }
    }
}
