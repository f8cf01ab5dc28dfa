/*
 * Shows one hearing lesson assignment. Its view model comes either from an assigned binding
 * context or, when the page is constructed with an Assignment, from the Autofac container. Either
 * way FillViewModelFields gives the view model the assignment and the page's Navigation and then
 * calls Init. Every appearance afterwards asks the view model to set up its top image.
 */
using System;
using Autofac;
using GalneNix.Models;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views {
	public partial class HearingLessonDetailPage {
	    private HearingLessonDetailViewModel _viewModel;

        public HearingLessonDetailPage() {
			InitializeComponent();
		    ApperanceHandle.SetAppearing(this, true);

            BindingContextChanged += OnBindingContextChanged;
        }

	    /// <summary>
	    /// The view model's own Assignment is passed back in, and _viewModel is stored only after
	    /// Init has run.
	    /// </summary>
	    void OnBindingContextChanged(object sender, EventArgs e) {
	        var viewModel = BindingContext as HearingLessonDetailViewModel;
	        FillViewModelFields(viewModel, viewModel.Assignment);
	        _viewModel = viewModel;
	    }

        public HearingLessonDetailPage(Assignment item) {
            InitializeComponent();

            InitViewModel(item);

			// Falls back to an empty title when there is no lesson or its heading is null.
			Title = item.Lesson == null ? "" : item.Lesson.Heading ?? "";
        }

        private void InitViewModel(Assignment item) {
            using (var scope = AppContainer.Container.BeginLifetimeScope()) {
                _viewModel = scope.Resolve<HearingLessonDetailViewModel>();
            }

            BindingContext = _viewModel;

            FillViewModelFields(_viewModel, item);
        }

        private void FillViewModelFields(HearingLessonDetailViewModel viewModel, Assignment item) {
            viewModel.Assignment = item;
            viewModel.Navigation = Navigation;
            viewModel.Init();
        }

	    /// <summary>
	    /// Runs on each appearance, not once, and needs _viewModel set by a constructor or
	    /// binding-context change.
	    /// </summary>
	    protected override void OnAppearing() {
	        base.OnAppearing();
	        _viewModel.SetupTopImage();
	    }
	}
}
