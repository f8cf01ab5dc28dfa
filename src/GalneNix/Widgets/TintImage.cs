/*
 * Image subclass adding a bindable TintColor that defaults to transparent; this class only stores
 * it and applies no tint itself.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class TintImage : Image
    {
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            nameof(TintColor),
            typeof(Color),
            typeof(TintImage),
            Color.Transparent);

        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
