/*
 * Backs the consent page: it shows a fixed consent text, two info buttons that open the localized
 * privacy policy and terms-and-conditions HTML pages modally, and an accept button. All four are
 * built in the constructor. The command factory service is used during construction, while the
 * customer, localization and navigation services are only used when a button runs. Each button's
 * action is wrapped by the command factory before it is given to a builder. Accepting closes the
 * modal page, stores the acceptance flag in the local value store and raises OnAccept.
 */
using System;
using Telravio.Core.Builder;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
    internal class ConsentViewModel : ViewWithTitleViewModel
    {
        #region members

        private InfoButtonViewModel _privacyButtonViewModel;
        private InfoButtonViewModel _termsAndConditionsButtonViewModel;
        private string _consentStatement;
        private ButtonViewModel _acceptBottomButtonViewModel;

        private readonly ICustomerService _customerService;
        private readonly ILocalizationService _localizationService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly ILocalValueStoreService _localValueStoreService;

        #endregion

        #region Properties

        /// <summary>
        ///     The viewModel of the button to open the Privacy statement.
        /// </summary>
        public InfoButtonViewModel PrivacyButtonViewModel
        {
            get { return _privacyButtonViewModel; }
            set
            {
                SetValue(ref _privacyButtonViewModel, value);
            }
        }

        /// <summary>
        ///     The viewModel of the button to open the TermsAndConditions statement.
        /// </summary>
        public InfoButtonViewModel TermsAndConditionsButtonViewModel
        {
            get { return _termsAndConditionsButtonViewModel; }
            set
            {
                SetValue(ref _termsAndConditionsButtonViewModel, value);
            }
        }

        /// <summary>
        ///     The consent statement text.
        /// </summary>
        public string ConsentStatement
        {
            get { return _consentStatement; }
            set
            {
                SetValue(ref _consentStatement, value);
            }
        }

        /// <summary>
        ///     Accept-button, located on the bottom of the consent page. 
        /// </summary>
        public ButtonViewModel AcceptBottomButtonViewModel
        {
            get { return _acceptBottomButtonViewModel; }
            set
            {
                SetValue(ref _acceptBottomButtonViewModel, value);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Event is raised when the user press on the button <see cref="AcceptBottomButtonViewModel"/>.
        /// </summary>
        public event EventHandler OnAccept;

        #endregion

        /// <summary>
        /// Fields are assigned before the Init calls because each Init hands its action to
        /// _commandFactoryService right away.
        /// </summary>
        public ConsentViewModel(ICustomerService customerService, ILocalizationService localizationService, INavigationService<PropertyChangedHandlerBase> navigationService, ICommandFactoryService commandFactoryService, ILocalValueStoreService localValueStoreService) 
        {
            _customerService = customerService;
            _localizationService = localizationService;
            _navigationService = navigationService;
            _commandFactoryService = commandFactoryService;
            _localValueStoreService = localValueStoreService;

            Title = AppResources.CaptionConsentStatement;

            InitConsentStatement();
            InitPrivacyPolicyInfoButton();
            InitTermsAndConditionInfoButton();
            InitAcceptButtonViewModel();
        }

        private void InitPrivacyPolicyInfoButton()
        {
            var title = AppResources.PrivacyTitle;
            // The async lambda becomes an async void Action, so the command returns at the first
            // await; the country code is fetched again on each tap before the file name is
            // resolved.
            var privacyPolicyCommand = new Action(async () =>
            {
                var countryCode = await _customerService.GetCustomerCountryCodeAsync();
                // The country code selects which localized variant of the privacy HTML file is
                // opened.
                var fileName = _localizationService.LocalizedHtmlResourceUri(Constants.PrivacyHtmlFile, countryCode);

                var badge = new HtmlContentPageViewModelBuilder().WithTitle(title).WithHtmlFileName(fileName).Build();

                var navArgs = GetNavigationArgsForNavigator();
                // The page is pushed modally with args whose toolbar back action calls BackModal.
                _navigationService.NavigateModal(badge, navArgs);
            });

            var privacyPolicyCommandFromFactory = _commandFactoryService.Create(privacyPolicyCommand);

            // The button gets a transparent icon tint, the Navigating type and the factory-wrapped
            // action as its command.
            PrivacyButtonViewModel = new InfoButtonViewModelBuilder()
                .WithTitle(title)
                .WithImageSource(Constants.PrivacyPolicyInfoButtonImageSource)
                .WithIconTint(Color.Transparent)
                .WithCommand(privacyPolicyCommandFromFactory)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build();
        }

        private void InitTermsAndConditionInfoButton()
        {
            var title = AppResources.TitleTermsAndConditions;
            // Same flow as the privacy button, only with the terms-and-conditions HTML file and
            // image.
            var termsAndConditionsCommand = new Action(async () =>
            {
                var countryCode = await _customerService.GetCustomerCountryCodeAsync();
                var fileName = _localizationService.LocalizedHtmlResourceUri(Constants.TermsAndConditionsHtmlFile, countryCode);

                var badge = new HtmlContentPageViewModelBuilder().WithTitle(title).WithHtmlFileName(fileName).Build();

                var navArgs = GetNavigationArgsForNavigator();
                _navigationService.NavigateModal(badge, navArgs);
            });

            var termsAndConditionsCommandFromFactory = _commandFactoryService.Create(termsAndConditionsCommand);

            TermsAndConditionsButtonViewModel = new InfoButtonViewModelBuilder()
                .WithTitle(title)
                .WithImageSource(Constants.TermsAndConditionsInfoButtonImageSource)
                .WithIconTint(Color.Transparent)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .WithCommand(termsAndConditionsCommandFromFactory)
                .Build();
        }

        /// <summary>
        /// Built anew for each navigation; the toolbar shows the back caption and closes the modal
        /// page, and NoToolbarMenuControl is passed as a navigation feature.
        /// </summary>
        private BaseNavigationArgs GetNavigationArgsForNavigator()
        {
            var toolbarArgs = new ToolbarArgsBuilder()
                .WithTitle(AppResources.CaptionBack)
                .WithAction(() => _navigationService.BackModal())
                .Build();
            var navigationArgs = new BaseNavigationArgsBuilder()
                .WithNavigationMode(NavigationMode.Normal)
                .WithNavigationFeature(NavigationFeature.NoToolbarMenuControl)
                .WithToolbar(toolbarArgs)
                .BuildBase();
            return navigationArgs;
        }

        private void InitConsentStatement()
        {
            ConsentStatement = AppResources.ConsentStatementText;
        }

        private void InitAcceptButtonViewModel()
        {
            // The modal page is closed first, then the acceptance flag is stored as true, and only
            // then OnAccept fires, so its handlers can already read the stored value.
            var commandForNavigatingBack = new Action(() =>
            {
                _navigationService.BackModal();
                _localValueStoreService.StoreBoolValue(Constants.LocalValueKey.TermsAndConditionsAcceptance, true);
                // Checked for null because the event may have no subscribers.
                if (OnAccept != null)
                {
                    OnAccept(this, EventArgs.Empty);
                }               
            });

            var commandFromFactory = _commandFactoryService.Create(commandForNavigatingBack);


            AcceptBottomButtonViewModel = new ButtonViewModelBuilder()
                .WithCommand(commandFromFactory)
                .WithText(AppResources.TitleAccept)
                .Build();
        }
    }
}
