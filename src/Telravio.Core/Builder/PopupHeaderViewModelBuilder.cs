/*
 * Builds a PopupHeaderViewModel from an image source string and a title. Each With method stores
 * one value and returns the builder, and Build copies both, leaving any unset one null.
 */
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Builder
{
    public class PopupHeaderViewModelBuilder
    {
        private string _headerImageSource;
        private string _title;


        public PopupHeaderViewModel Build()
        {
            return new PopupHeaderViewModel
            {
                HeaderImageSource = _headerImageSource,
                Title = _title
            };
        }
        
        public PopupHeaderViewModelBuilder WithHeaderImageSource(string headerImageSource)
        {
            _headerImageSource = headerImageSource;
            return this;
        }
        
        public PopupHeaderViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }
        
    }
}
