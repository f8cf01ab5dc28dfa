/*
 * Extension that gives an Image a remote source whose downloads are cached, or only logs when the
 * string is null or empty.
 */
using System;
using Telravio.Core.Logging;
using Xamarin.Forms;

namespace GalneNix
{
    public static class ImageUrlExtension
    {
        public static void SetCachedUriSource(this Image image, string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                Log.Message("URI is null or empty in ImageUrlExtension");
                return;
            }

            // new Uri throws UriFormatException for a relative or malformed string; a downloaded
            // image stays cached for one day.
            image.Source = new UriImageSource
            {
                Uri = new Uri(uri),
                CachingEnabled = true,
                CacheValidity = TimeSpan.FromDays(1)
            };
        }
    }
}
