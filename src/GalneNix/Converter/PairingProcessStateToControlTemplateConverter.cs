/*
 * Turns a PairingProcessState into a newly created view by picking, from the Resources of
 * TemplateDefinitionContainingView, the DataTemplate whose key equals the state's StateId as a
 * string, and calling CreateContent on it, so every conversion yields a new view instance.
 */
using System;
using System.Globalization;
using System.Linq;
using GalneNix.Enums;
using GalneNix.Models;
using Xamarin.Forms;

namespace GalneNix.Converter
{
    public class PairingProcessStateToControlTemplateConverter : IValueConverter
    {
        public View TemplateDefinitionContainingView { get; set; }
        public View TemplateableContentView { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // TemplateDefinitionContainingView must be set before the binding converts, and value
            // must be a PairingProcessState, since the cast throws for other types.
            var resourceDictionary = TemplateDefinitionContainingView.Resources;
            var currentPairingProcessState = (PairingProcessState) value;

            return
                (resourceDictionary
                    .FirstOrDefault(
                        keyValue => Equals(keyValue.Key, (currentPairingProcessState.StateId.ToString())))
                    .Value as DataTemplate)
                    .CreateContent();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
