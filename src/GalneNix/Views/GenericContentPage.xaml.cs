/*
 * Shows generic lesson content in one of two ways. Either the caller assigns the binding context,
 * or an obsolete constructor resolves the view model from the Autofac container. Both paths end in
 * FillViewModelFields, which gives the view model the assignment, an optional lesson category,
 * three layout elements from the XAML and the page's Navigation, then calls Init, so
 * InitializeComponent must run first. The page keeps the view model in _viewModel and forwards
 * video-tracking messages, TrackWatchedVideos and OnDisappearing to it.
 */
using System;
using Autofac;
using GalneNix.Services;
using GalneNix.Messages;
using GalneNix.Models;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views {
    public partial class GenericContentPage {
        /// <summary>
        /// Senders must publish under this name with a StackLayout as sender and a WatchedVideo as
        /// argument, or the subscription below does not match.
        /// </summary>
        public const string VideoTrackingMessage = "VideoTracking";

        private GenericContentViewModel _viewModel;

        public GenericContentPage() {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);

            BindingContextChanged += OnBindingContextChanged;
            // The page is the subscriber and the callback's target, so the messaging center holds it
            // weakly and a closed page is not kept alive. _viewModel is only set once the binding
            // context has been assigned, so a message arriving before that would dereference null.
            MessagingCenter.Subscribe(this, VideoTrackingMessage,
                (StackLayout s, WatchedVideo video) => { _viewModel.AddWatchedVideo(video); });
        }

        /// <summary>
        /// The view model's own Assignment is passed back in, and the category argument is null, so
        /// FillViewModelFields overwrites any SelectedLessonCategory already on the view model with
        /// null.
        /// </summary>
        void OnBindingContextChanged(object sender, EventArgs e) {
            var viewModel = BindingContext as GenericContentViewModel;
            _viewModel = viewModel;
            var assignment = viewModel.Assignment;
            FillViewModelFields(viewModel, assignment, null);
        }

        /// <summary>
        /// Delegates with a null category.
        /// </summary>
        [Obsolete]
        public GenericContentPage(Assignment assignment) : this(assignment, null) {}

        /// <summary>
        /// Delegates with a null assignment.
        /// </summary>
        [Obsolete]
        public GenericContentPage(LessonCategory lessonCategory) : this(null, lessonCategory) {}

        /// <summary>
        /// Unlike the parameterless constructor, this one does not hook BindingContextChanged or
        /// subscribe to VideoTrackingMessage. So assigning BindingContext inside InitViewModel does
        /// not trigger a second FillViewModelFields.
        /// </summary>
        [Obsolete]
        public GenericContentPage(Assignment assignment, LessonCategory? lessonCategory) {
            InitializeComponent();


            InitViewModel(assignment, lessonCategory);

            // A lesson heading takes priority over the category. A lesson whose Heading is null
            // gives an empty title, and the category switch is skipped.
            if (assignment != null && assignment.Lesson != null) {
                Title = assignment.Lesson.Heading ?? "";
                return;
            }

            if (lessonCategory == null) return;
            // WEEK_1 and any category without a case leave Title unchanged.
            switch (lessonCategory) {
                case LessonCategory.WEEK_1:
                    break;
                case LessonCategory.MAINTENANCE:
                    Title = GalneNix.Resources.AppResources.CaptionCareAndMaintenance;
                    break;
                case LessonCategory.USAGE:
                    Title = GalneNix.Resources.AppResources.CaptionUsageAndHandling;
                    break;
                case LessonCategory.FAQ_BATTERY:
                    Title = GalneNix.Resources.AppResources.CaptionBatteriesNotLastLong;
                    break;
                case LessonCategory.FAQ_BROKEN:
                    Title = GalneNix.Resources.AppResources.CaptionHearingAidNotWorking;
                    break;
                case LessonCategory.FAQ_WHISTLING:
                    Title = GalneNix.Resources.AppResources.CaptionSoundIsWhistling;
                    break;
                case LessonCategory.FAQ_TOO_QUIET:
                    Title = GalneNix.Resources.AppResources.CaptionHearingAidTooQuiet;
                    break;
            }
        }

        private void InitViewModel(Assignment assignment, LessonCategory? lessonCategory) {
            using (var _ = AppContainer.Container.BeginLifetimeScope()) {
                _viewModel = AppContainer.Container.Resolve<GenericContentViewModel>();
            }

            // The binding context is set before the fields are filled, so Init runs on a view
            // model already bound to the page.
            BindingContext = _viewModel;

            FillViewModelFields(_viewModel, assignment, lessonCategory);
        }

        /// <summary>
        /// Init is called only after every field is assigned, so it can rely on the layouts and
        /// Navigation being present.
        /// </summary>
        private void FillViewModelFields(
            GenericContentViewModel viewModel, Assignment assignment, LessonCategory? lessonCategory) {
            viewModel.Assignment = assignment;
            viewModel.SelectedLessonCategory = lessonCategory;
            viewModel.MainContentLayout = MainContentLayout;
            viewModel.ContentScrollView = ContentScrollView;
            viewModel.ContentPageLayout = ContentPageLayout;
            viewModel.Navigation = Navigation;
            viewModel.Init();
        }

        /// <summary>
        /// Forwards to the view model, which must already be set by a constructor or
        /// binding-context change.
        /// </summary>
        public void TrackWatchedVideos() {
            _viewModel.TrackWatchedVideos();
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            _viewModel.OnDisappearing();
        }
    }
}
