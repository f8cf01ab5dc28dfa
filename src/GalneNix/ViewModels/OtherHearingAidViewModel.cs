/*
 * Sets up a fixed screen for hearing aids that are not supported. The constructor fills the title,
 * three texts from AppResources and an icon file name through SetValue, so bound views are
 * notified of each value.
 */
using GalneNix.Builder;
using GalneNix.Resources;

namespace GalneNix.ViewModels
{
    public class OtherHearingAidViewModel : ViewWithTitleViewModel
    {
        private string _topText;
        private string _contentText;
        private string _bottomText;
        private string _iconImageSource;

        public string TopText
        {
            get { return _topText; }
            set { SetValue(ref _topText, value); }
        }

        public string ContentText
        {
            get { return _contentText; }
            set { SetValue(ref _contentText, value); }
        }

        public string BottomText
        {
            get { return _bottomText; }
            set { SetValue(ref _bottomText, value); }
        }

        public string IconImageSource
        {
            get { return _iconImageSource; }
            set { SetValue(ref _iconImageSource, value); }
        }

        /// <summary>
        /// Local image file name given to IconImageSource.
        /// </summary>
        private const string ImageResourceName = "hi_not_supported.png";

        public OtherHearingAidViewModel()
        {
            InitBindings();
        }

        /// <summary>
        /// The Title comes from the shared device caption, and the rest is not-supported text.
        /// </summary>
        private void InitBindings()
        {
            Title = AppResources.CaptionDevice;
            TopText = AppResources.HearingAidsNotSupportedTitle;
            ContentText = AppResources.HearingAidsNotSupportedContent;
            BottomText = AppResources.HearingAidNotSupportedContentBottom;
            IconImageSource = ImageResourceName;
        }
    }
}
