using System;
using System.Globalization;
using Xamarin.Forms;

namespace GalneNix.Converter
{
    /// <summary>
    /// Converts a boolean value to one of two colors
    /// </summary>
    public class BooleanToColorConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// Bindable so both colours can be set or bound in XAML; unset, they default to new
        /// Color(), not a visible colour.
        /// </summary>
        public static readonly BindableProperty ColorIfFalseProperty =
            BindableProperty.Create("ColorIfFalse", typeof (Color), typeof (BooleanToColorConverter), new Color());

        public static readonly BindableProperty ColorIfTrueProperty =
            BindableProperty.Create("ColorIfTrue", typeof (Color), typeof (BooleanToColorConverter), new Color());

        public Color ColorIfFalse
        {
            get { return (Color) GetValue(ColorIfFalseProperty); }
            set { SetValue(ColorIfFalseProperty, value); }
        }

        public Color ColorIfTrue
        {
            get { return (Color) GetValue(ColorIfTrueProperty); }
            set { SetValue(ColorIfTrueProperty, value); }
        }

        /// <summary>
        /// Converts the incoming value to a color
        /// </summary>
        /// <param name="value">the incoming value with type bool</param>
        /// <returns>the color based on the incoming value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-bool values fall back to the false colour rather than throwing.
            if (!(value is bool))
            {
                return ColorIfFalse;
            }
            return (bool) value ? ColorIfTrue : ColorIfFalse;
        }

        /// <summary>
        /// One-way only; a TwoWay binding that writes back will throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
