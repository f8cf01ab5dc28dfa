/*
 * Turns its Text value into a localized string for XAML. The localization service is taken from
 * the global Autofac container when the extension is constructed.
 */
using System;
using Autofac;
using GalneNix.Models;
using GalneNix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Resources
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly ILocalizationService _localizationService;

        public TranslateExtension()
        {
            _localizationService = AppContainer.Container.Resolve<ILocalizationService>();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // A null Text gives an empty string. Otherwise Text is cast to LocalizationId before
            // the lookup.
            return Text == null ? string.Empty : _localizationService.Text((LocalizationId)Text);
        }
    }
}
