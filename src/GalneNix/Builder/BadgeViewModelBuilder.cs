/*
 * Builds a BadgeViewModel in which only the text can be configured. The other fields keep their
 * defaults: not visible, a gray border of width 1 and a white background.
 */
using GalneNix.ViewModels;
using Xamarin.Forms;

namespace GalneNix.Builder
{
    public class BadgeViewModelBuilder
    {
        private string _text;
        private bool _isVisible;
        private Color _borderColor = Color.Gray;
        private Color _backgroundColor = Color.White;
        private int _borderWidth = 1;

        public BadgeViewModel Build()
        {
            return new BadgeViewModel
            {
                IsBadgeVisible = _isVisible,
                BorderWidth = _borderWidth,
                BorderColor = _borderColor,
                BackgroundColor = _backgroundColor,
                BadgeText = _text
            };
        }

        public BadgeViewModelBuilder WithText(string text)
        {
            _text = text;
            return this;
        }
    }
}
