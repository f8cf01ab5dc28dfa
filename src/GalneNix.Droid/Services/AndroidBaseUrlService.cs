using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Where local web content (html with relative links to images and styles) resolves: the app's assets folder.
    /// </summary>
    public class AndroidBaseUrlService : IBaseUrlService
    {
        public string BaseUrl()
        {
            return "file:///android_asset/";
        }
    }
}
