/*
 * Shows a terms-and-conditions page with a web view filling the screen above a bar that holds an
 * accept button. The constructor first resolves and initializes the view model. It then starts the
 * customer country-code lookup without waiting for it and builds the layout in code. When the
 * lookup finishes, the new URI is assigned to LocalizedUriToTermsAndConditionsHtml. The binding on
 * the web view converts that URI into the browser source, so the content may appear after the page
 * is already visible. Acceptance is handled by the view model's AcceptCommand.
 */
using Autofac;
using Telravio.Core.Utils;
using GalneNix.ViewModels;
using System;
using System.Linq.Expressions;
using Xamarin.Forms;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Converter;

namespace GalneNix.Views
{
    public partial class TermsAndConditionPage : ContentPage
    {
        private TermsAndConditionViewModel _viewModel;

        private StackLayout mainLayout { get; set; }

        private string _localizedUriToTermsAndConditionsHtml;

        public string LocalizedUriToTermsAndConditionsHtml
        {
            get { return _localizedUriToTermsAndConditionsHtml; }
            // Raising OnPropertyChanged here is what lets the web view binding pick up the URI
            // when the async lookup assigns it later; without it the browser would not be updated.
            private set { _localizedUriToTermsAndConditionsHtml = value; OnPropertyChanged(); }
        }

        public TermsAndConditionPage()
        {
            InitializeComponent();
            // Must run before the button is built, because the button uses
            // _viewModel.AcceptCommand.
            InitViewModel();
            // Not awaited: the URI is assigned only after the country code lookup completes.
            InitLocalizedUriToTermsAndConditions();
            Title = AppResources.TitleTermsAndConditions;

            var browser = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 2000,
                WidthRequest = 2000
            };

            // The web view source is bound to LocalizedUriToTermsAndConditionsHtml rather than set
            // once.
            SetBrowserHtmlContent(browser);

            mainLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Spacing = 0,
            };

            // EndAndExpand pins this 54-high bar below the web view, with a 1-high silver line
            // above the button.
            var buttonLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                HeightRequest = 54,
                Spacing = 0,
            };

            var menuBorderTop = new BoxView()
            {
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Silver,
            };

            // The text color is read from the app's PrimaryAppColor resource, so that key must
            // exist in App.Instance.Resources when this page is built.
            var acceptButton = new Button
            {
                Text = AppResources.CaptionAcceptTerms,
                BackgroundColor = Color.Transparent,
                FontSize = 16,
                TextColor = (Color)App.Instance.Resources["PrimaryAppColor"],
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Command = _viewModel.AcceptCommand
            };

            buttonLayout.Children.Add(menuBorderTop);
            buttonLayout.Children.Add(acceptButton);

            // Children are stacked in the order added: the web view first, then the button bar
            // beneath it.
            mainLayout.Children.Add(browser);
            mainLayout.Children.Add(buttonLayout);

            Content = mainLayout;
        }

        /// <summary>
        /// Resolves both services from the root container, awaits the customer's country code, then
        /// asks the localization service for the URI of the terms HTML file for that country.
        /// </summary>
        private async void InitLocalizedUriToTermsAndConditions()
        {
            var container = AppContainer.Container;
            var localizationService = container.Resolve<ILocalizationService>();
            var customerService = container.Resolve<ICustomerService>();
            var countryCode = await customerService.GetCustomerCountryCodeAsync();
            // This runs only after the await completes, possibly after the constructor has
            // returned and the page is displayed.
            LocalizedUriToTermsAndConditionsHtml = localizationService.LocalizedHtmlResourceUri(Constants.TermsAndConditionsHtmlFile, countryCode);
        }

        private void SetBrowserHtmlContent(WebView browser)
        {
            // The binding source is the page itself rather than the BindingContext, which holds
            // the view model. The path comes from a lambda, so it tracks the property name.
            var sourceBinding = new Binding()
            {
                Converter = new ResourceUriHtmlWebViewSourceConverter(),
                Source = this,
                Path = NameUtils.PropertyName(() => LocalizedUriToTermsAndConditionsHtml)
            };

            browser.SetBinding(WebView.SourceProperty, sourceBinding);
        }

        void InitViewModel()
        {
            // The view model is resolved inside a lifetime scope that is disposed as soon as the
            // block ends.
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                _viewModel = scope.Resolve<TermsAndConditionViewModel>();
            }

            // Navigation and BindingContext are set before Init runs.
            _viewModel.Navigation = Navigation;
            BindingContext = _viewModel;

            _viewModel.Init();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the back button cannot leave this
            // page.
            return true; //disable back button
        }
    }
}
