/*
 * Turns a resource path bound as a string into an HtmlWebViewSource holding the resource's text,
 * read through ResourceFileService, with a base URL from IBaseUrlService so relative references in
 * the HTML resolve against it.
 */
using System;
using System.Globalization;
using Telravio.Core.Logging;
using Autofac;
using GalneNix.Services;
using Xamarin.Forms;

namespace GalneNix.Converter
{
    public class ResourceUriHtmlWebViewSourceConverter : IValueConverter
    {
        private readonly IResourceFileService _resourceFileService;
        private readonly string _baseUrl;

        public ResourceUriHtmlWebViewSourceConverter()
        {
            _resourceFileService = new ResourceFileService();
            // Resolved once per converter instance, so AppContainer.Container must already be
            // built when the converter is created.
            var baseUrlService = AppContainer.Container.Resolve<IBaseUrlService>();
            _baseUrl = baseUrlService.BaseUrl();
        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var resourceContentPath = value as string;
            if (resourceContentPath == null)
            {
                Log.Message("Source of webview is set to null");
            }
            // Result blocks the calling thread until the asynchronous read completes, because
            // Convert has to return the source synchronously.
            var resourceContent = _resourceFileService.ReadToEndAsync(resourceContentPath).Result;

            return new HtmlWebViewSource
            {
                Html = resourceContent,
                BaseUrl = _baseUrl
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Log.Exception(new NotImplementedException());
            return null;
        }
    }
}
