using System;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CleaningTipsPage : ContentPage
    {
        private CleaningTipsViewModel _initializedViewModel;

        /// <summary>
        /// Cleaning tips to page through. CleaningTipsViewModel drives the widgets itself, so once
        /// it arrives as binding context the page hands it the pager, the indicator, the arrows,
        /// the labels and the image, and then calls its Init (once per view model).
        /// </summary>
        public CleaningTipsPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as CleaningTipsViewModel;
            if (viewModel == null || viewModel == _initializedViewModel)
            {
                return;
            }

            _initializedViewModel = viewModel;
            viewModel.PagingScrollView = PagingScrollView;
            viewModel.PagerIndicator = PagerIndicator;
            viewModel.ButtonLeft = ButtonLeft;
            viewModel.ButtonRight = ButtonRight;
            viewModel.TipNumber = TipNumber;
            viewModel.TipTitle = TipTitle;
            viewModel.TitleImage = TitleImage;
            viewModel.Navigation = Navigation;
            viewModel.Init();
        }
    }
}
