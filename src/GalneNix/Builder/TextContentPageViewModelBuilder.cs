/*
 * Fills a TextContentPageViewModel with a page title, a content title and a content text, each
 * copied as given.
 */
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class TextContentPageViewModelBuilder
    {
        private string _title;
        private string _contentTitle;
        private string _contentText;
        /// <summary>
        /// Any unset text reaches the view model as null; Build can be called repeatedly, and each
        /// call returns a new view model.
        /// </summary>
        public TextContentPageViewModel Build()
        {
            return new TextContentPageViewModel
            {
                Title = _title,
                ContentTitle = _contentTitle,
                ContentText = _contentText
            };
        }

        public TextContentPageViewModelBuilder WithPageTitle(string title)
        {
            _title = title;
            return this;
        }

        public TextContentPageViewModelBuilder WithContentTitle(string contentTitle)
        {
            _contentTitle = contentTitle;
            return this;
        }

        public TextContentPageViewModelBuilder WithContentText(string contentText)
        {
            _contentText = contentText;
            return this;
        }
    }
}
