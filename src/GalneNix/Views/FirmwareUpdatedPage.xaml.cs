/*
 * Fills four instruction labels with Android or iOS text, picked by the app's platform at
 * construction. The view model comes in later through BindingContext. When it does, the page gives
 * the view model its bottom button and activity indicator, then sets it back as the binding
 * context.
 */
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Resources;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    public partial class FirmwareUpdatedPage : ContentPage
    {
        private FirmwareUpdatedPageViewModel _viewModel;

        public FirmwareUpdatedPage()
        {
            InitializeComponent();
            InitializeUi();

            BindingContextChanged += OnBindingContextChanged;
        }

        private void InitializeUi()
        {
            // On any platform other than Android or iOS, the labels keep whatever text the XAML
            // set.
            switch (AppData.ApplicationPlatform)
            {
                case EnumPlatform.Android:
                    BodyStep1.Text = AppResources.FirmwareUpdatedBodyStep1Android;
                    BodyStep2.Text = AppResources.FirmwareUpdatedBodyStep2Android;
                    BodyStep3.Text = AppResources.FirmwareUpdatedBodyStep3Android;
                    BodyStep4.Text = AppResources.FirmwareUpdatedBodyStep4Android;
                    break;
                case EnumPlatform.iOS:
                    BodyStep1.Text = AppResources.FirmwareUpdatedBodyStep1iOS;
                    BodyStep2.Text = AppResources.FirmwareUpdatedBodyStep2iOS;
                    BodyStep3.Text = AppResources.FirmwareUpdatedBodyStep3iOS;
                    BodyStep4.Text = AppResources.FirmwareUpdatedBodyStep4iOS;
                    break;
            }
        }

        /// <summary>
        /// Runs each time BindingContext changes. It expects the caller to assign a
        /// FirmwareUpdatedPageViewModel.
        /// </summary>
        private void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            _viewModel = BindingContext as FirmwareUpdatedPageViewModel;
            // The view model gets direct references to these two controls, so it can drive them
            // itself.
            _viewModel.ConfigureViewModel(BottomButton, ActivityIndicator);
            BindingContext = _viewModel;
        }
    }
}
