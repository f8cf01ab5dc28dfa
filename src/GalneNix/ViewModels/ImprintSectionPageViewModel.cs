/*
 * Builds the imprint page: a page title plus one section of three navigating info buttons, for the
 * imprint, the privacy policy and the terms and conditions. The constructor stores the injected
 * services, creates each button, and wraps the buttons in a section through the section builder.
 * Each button's command is an async action. When it runs, it asks the customer service for the
 * country code, resolves an HTML resource name for that country, and navigates to an HTML content
 * page built with the button's title and that file name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;
using Telravio.Core;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Autofac;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// ImpressSectionViewModel is the only bindable content beyond the title, and it is fully
    /// assembled in the constructor, so the section is complete once the instance exists.
    /// </summary>
    public class ImprintSectionPageViewModel : ViewWithTitleViewModel
    {
        /// <summary>
        /// Format placeholders are the lower-cased country code and the lower-cased brand name,
        /// e.g. "de" and a brand "Xyz" give "GalneNix.Resources.Legal.de.imprint.xyz.html".
        /// </summary>
        public const string ImprintHtmlFile = "GalneNix.Resources.Legal.{0}.imprint.{1}.html";

        private InfoButtonSectionViewModel _impressSectionViewModel;

        /// <summary>
        /// The customer, localization, brand and navigation services are used only when a button's
        /// command runs; the command factory is used during construction.
        /// </summary>
        private readonly ILocalizationService _localizationService;
        private readonly IBrandService _brandService;
        private readonly ICustomerService _customerService;

        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly ICommandFactoryService _commandFactoryService;

        public InfoButtonSectionViewModel ImpressSectionViewModel { get { return _impressSectionViewModel; } set { SetValue(ref _impressSectionViewModel, value); } }

        public ImprintSectionPageViewModel(ICustomerService customerService, ILocalizationService localizationService, INavigationService<PropertyChangedHandlerBase> navigationService, ICommandFactoryService commandFactoryService, IBrandService brandService)
        {
            // The services are assigned before the buttons are created because each Create method
            // calls _commandFactoryService.Create, which would otherwise still hold null.
            _customerService = customerService;
            _commandFactoryService = commandFactoryService;
            _brandService = brandService;
            _navigationService = navigationService;
            _localizationService = localizationService;

            Title = AppResources.CaptionImprint;

            var imprintInfoButton = CreateImprintInfoButton();
            var privacyPolicyInfoButton = CreatePrivacyPolicyInfoButton();
            var termsAndConditionsInfoButton = CreateTermsAndConditionsInfoButton();

            // The three buttons go into one set that the section builder turns into the section's
            // button collection.
            var infoButtons = new HashSet<InfoButtonViewModel> { imprintInfoButton, privacyPolicyInfoButton, termsAndConditionsInfoButton };

            // Only the buttons are handed to the builder; no section title is set here.
            ImpressSectionViewModel = new InfoButtonSectionViewModelBuilder()
                .WithInfoButtons(infoButtons)
                .Build();
        }

        /// <summary>
        /// The imprint file name is composed here from the customer's country code and the app
        /// brand. The privacy and terms buttons instead pass a constant file name to the
        /// localization service.
        /// </summary>
        private InfoButtonViewModel CreateImprintInfoButton()
        {
            var title = GetImprintTitle();
            // Because the lambda is async, the Action returns at the first await, and navigation
            // happens only once the country code has arrived. Nothing in it runs until the
            // button's command executes.
            var navigationCommand = new Action(async () =>
            {
                var customerCountryCode = await _customerService.GetCustomerCountryCodeAsync();
                // The title is read again when the command runs rather than captured from the
                // outer variable.
                var contentTitle = GetImprintTitle();
                var brandName = _brandService.AppBrand.ToString();
                // Both the country code and the brand enum's name are lower-cased before
                // substitution, so mixed-case values map to the same resource name.
                var htmlFile = string.Format(ImprintHtmlFile, customerCountryCode.ToLower(), brandName.ToLower());

                var htmlContentPageViewModel = new HtmlContentPageViewModelBuilder()
                    .WithTitle(contentTitle)
                    .WithHtmlFileName(htmlFile)
                    .Build();

                _navigationService.Navigate(htmlContentPageViewModel);
            });

            // The factory turns the Action into the command the button binds to.
            var commandToExecute = _commandFactoryService.Create(navigationCommand);
            return new InfoButtonViewModelBuilder()
                .WithTitle(title)
                .WithImageSource(Constants.ImprintInfoButtonImageSource)
                .WithCommand(commandToExecute)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build();
        }

        /// <summary>
        /// Gives the single title used both on the imprint button and on the content page it opens.
        /// </summary>
        private string GetImprintTitle()
        {
            return AppResources.UserGuideImprintTitle;
        }

        /// <summary>
        /// The privacy title is read once and used for both the button and the content page. The
        /// file name comes from the localization service, keyed by the privacy file constant and
        /// the customer's country code.
        /// </summary>
        private InfoButtonViewModel CreatePrivacyPolicyInfoButton()
        {
            var privacyTitle = AppResources.PrivacyTitle;
            var navigationCommand = new Action(async () =>
            {
                var customerCountryCode = await _customerService.GetCustomerCountryCodeAsync();
                var htmlFile = _localizationService.LocalizedHtmlResourceUri(Constants.PrivacyHtmlFile, customerCountryCode);

                var htmlContentPageViewModel = new HtmlContentPageViewModelBuilder()
                    .WithTitle(privacyTitle)
                    .WithHtmlFileName(htmlFile)
                    .Build();
                
                _navigationService.Navigate(htmlContentPageViewModel);
            });
            var commandToExecute = _commandFactoryService.Create(navigationCommand);
            return new InfoButtonViewModelBuilder()
                .WithTitle(privacyTitle)
                .WithImageSource(Constants.PrivacyPolicyInfoButtonImageSource)
                .WithCommand(commandToExecute)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build();
        }

        /// <summary>
        /// Follows the same pattern as the privacy button, using the terms and conditions title,
        /// file constant and image.
        /// </summary>
        private InfoButtonViewModel CreateTermsAndConditionsInfoButton()
        {
            var termsAndConditionsTitle = AppResources.TitleTermsAndConditions;
            var navigationCommand = new Action(async () =>
            {
                var customerCountryCode = await _customerService.GetCustomerCountryCodeAsync();
                var htmlFile = _localizationService.LocalizedHtmlResourceUri(Constants.TermsAndConditionsHtmlFile, customerCountryCode);

                var htmlContentPageViewModel = new HtmlContentPageViewModelBuilder()
                    .WithTitle(termsAndConditionsTitle)
                    .WithHtmlFileName(htmlFile)
                    .Build();

                _navigationService.Navigate(htmlContentPageViewModel);
            });

            var commandToExecute = _commandFactoryService.Create(navigationCommand);
            return new InfoButtonViewModelBuilder()
                .WithTitle(termsAndConditionsTitle)
                .WithImageSource(Constants.TermsAndConditionsInfoButtonImageSource)
                .WithCommand(commandToExecute)
                .WithInfoButtonType(InfoButtonType.Navigating)
                .Build();
        }

        private string GetHcpJSCommand()
        {
            var journeyLocalDataService = AppContainer.Container.Resolve<IJourneyLocalDataService>();
            if (journeyLocalDataService.DataItem != null && journeyLocalDataService.DataItem.Customer != null && journeyLocalDataService.DataItem.Customer.Hcp != null)
            {
                var hcp = journeyLocalDataService.DataItem.Customer.Hcp;
                string jsText = string.Format("insertText('{0}</br>{1}</br>{2}')", hcp.Name ?? "", hcp.Address != null ? hcp.Address.FullAddress != null ? hcp.Address.FullAddress.Replace("\n", "</br>") : "" : "",
                    hcp.Phone != null ? hcp.Phone.Replace(Constants.CountryCodeJapan, "0") : "");
                return jsText;
            }
            return null;
        }
    }
}
