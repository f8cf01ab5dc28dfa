/*
 * Shows the user guide under a localized title and, on every appearance, asks the most recent
 * GenericContentPage in the navigation stack to record its watched videos.
 */
using System.Linq;
using Xamarin.Forms;

namespace GalneNix.Views
{
    public partial class UserGuidePage
    {
        private ViewModels.UserGuideViewModel _viewModel;

        public UserGuidePage()
        {
            InitializeComponent();

            ApperanceHandle.SetAppearing(this, true);
            Title = GalneNix.Resources.AppResources.CaptionUserGuide;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            TrackVideosFromGenericContentPage();
        }

        private void TrackVideosFromGenericContentPage()
        {
            // LastOrDefault takes the match nearest the top of the stack, so with several generic
            // pages only one is tracked; with none, nothing happens.
            var lastDisplayedGenericPage = Navigation.NavigationStack.LastOrDefault(page => page is GenericContentPage);
            if (lastDisplayedGenericPage != null)
            {
                (lastDisplayedGenericPage as GenericContentPage).TrackWatchedVideos();
            }
        }
    }
}
