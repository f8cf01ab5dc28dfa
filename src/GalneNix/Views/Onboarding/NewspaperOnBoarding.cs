/*
 * Onboarding page with a five-choice rating widget and a start button, both exposed as properties.
 * The constructor fills the widget's choices, then resolves a view model from the Autofac
 * container. It binds the page to that view model, gives it the page's Navigation and calls Init.
 * Assigning Assignment afterwards passes the value on to that view model.
 */
using System.Collections.Generic;
using Autofac;
using GalneNix.ViewModels;
using GalneNix.Models;
using GalneNix.Widgets;
using Xamarin.Forms;

namespace GalneNix.Views.Onboarding
{
	public partial class NewspaperOnBoarding : ContentPage
	{
		public Button StartButton { get; set; }
		public SelectionWidget RatingWidget { get; set; }
		private HearingLessonDetailViewModel _viewModel;
		private Assignment _assignment;
		public Assignment Assignment
		{
			get { return _assignment; }
			set
			{
				_assignment = value;
				// Before the view model is resolved, the value is only stored here.
				if (_viewModel != null)
				{
					_viewModel.Assignment = _assignment;
				}
			}
		}


		public NewspaperOnBoarding()
		{
			InitializeComponent();
			StartButton = startButton;
			RatingWidget = ratingWidget;
			// Ids run 0 to 4, and image numbers run 05 down to 01, so choice 0 shows
			// ic_rating_05.png.
			var list5Star = new List<ChoiceItem>
			{
				new ChoiceItem (0) { Image ="ic_rating_05.png", ImageSelected = "ic_rating_selected_05.png" },
				new ChoiceItem (1) { Image ="ic_rating_04.png", ImageSelected = "ic_rating_selected_04.png"},
				new ChoiceItem (2) { Image ="ic_rating_03.png", ImageSelected = "ic_rating_selected_03.png"},
				new ChoiceItem (3) { Image ="ic_rating_02.png", ImageSelected = "ic_rating_selected_02.png"},
				new ChoiceItem (4) { Image ="ic_rating_01.png", ImageSelected = "ic_rating_selected_01.png"}
			};
			RatingWidget.Choices = list5Star;
			InitializeViewModel();
		}
		private void InitializeViewModel()
		{
			// The view model is resolved through a lifetime scope that ends at once, but the page
			// keeps the instance.
			using (var scope = AppContainer.Container.BeginLifetimeScope())
			{
				_viewModel = scope.Resolve<HearingLessonDetailViewModel>();
			}
			BindingContext = _viewModel;
			_viewModel.Navigation = Navigation;
			_viewModel.Init();
		}

	}
}
