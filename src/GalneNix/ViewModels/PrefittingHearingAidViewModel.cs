/*
 * Sets up the prefitting hearing-aid screen with the device caption, body text and header image.
 * Fields are set directly, so no change notification is raised; the values are in place before any
 * binding reads them.
 */
using GalneNix.Resources;

namespace GalneNix.ViewModels
{
    public class PrefittingHearingAidViewModel : ViewWithTitleViewModel
    {
        private string _hearderImageSource;

        public string HeaderImageSource
        {
            get { return _hearderImageSource; }
            set { SetValue(ref _hearderImageSource, value); }
        }

        private string _bodyText;

        public string BodyText
        {
            get { return _bodyText; }
            set { SetValue(ref _bodyText, value); }
        }

        public PrefittingHearingAidViewModel()
        {
            InitBindings();
        }

        private void InitBindings()
        {
            _bodyText = AppResources.PreFittingHearingAidContent;
            _hearderImageSource = "prefitting_hi_header.jpeg";
            Title = AppResources.CaptionDevice;
        }
    }
}
