/*
 * Tinted image view with a bindable string URI; each time CachedUri changes to a non-null value,
 * the image source is set through ImageUrlExtension.SetCachedUriSource.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class CachedImageView : TintImage
    {
        public static readonly BindableProperty CachedUriProperty = BindableProperty.Create(
            nameof(CachedUri),
            typeof(string),
            typeof(CachedImageView),
            null,
            propertyChanged: HandleBindingPropertyChangedDelegate);

        /// <summary>
        /// Setting CachedUri to null leaves the current image source in place, since only non-null
        /// values are forwarded.
        /// </summary>
        static void HandleBindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue)
        {
            var imageView = bindable as CachedImageView;

            if (imageView != null && newValue != null)
                ImageUrlExtension.SetCachedUriSource(imageView, newValue.ToString());
        }

        public string CachedUri
        {
            get { return (string) GetValue(CachedUriProperty); }
            set { SetValue(CachedUriProperty, value); }
        }
    }
}
