/*
 * Adds three bindable Color properties, MinimumBarColor, MaximumBarColor and HandleColor, to the
 * standard slider. Each CLR property only reads and writes its BindableProperty, so styles,
 * bindings and XAML all set them through the property system.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class ColoredSlider : Xamarin.Forms.Slider
    {
        /// <summary>
        /// Defaults to default(Color) and binds one-way, so a bound source value flows into the
        /// slider but a change made on the slider is not written back.
        /// </summary>
        public static readonly BindableProperty MinimumBarColorProperty = BindableProperty.Create(
            "MinimumBarColor",
            typeof(Color),
            typeof(ColoredSlider),
            default(Color),
            BindingMode.OneWay
            );

        public static readonly BindableProperty MaximumBarColorProperty = BindableProperty.Create(
            "MaximumBarColor",
        typeof(Color),
        typeof(ColoredSlider),
        default(Color),
        BindingMode.OneWay
        );

        public static readonly BindableProperty HandleColorProperty = BindableProperty.Create(
            "HandleColor",
        typeof(Color),
        typeof(ColoredSlider),
        default(Color),
        BindingMode.OneWay
        );

        /// <summary>
        /// The cast back to Color holds because the property was created with typeof(Color).
        /// </summary>
        public Color MinimumBarColor
        {
            get
            {
                return (Color) GetValue(MinimumBarColorProperty);
            }
            set
            {
                SetValue(MinimumBarColorProperty, value);
            }
        }
               
        public Color MaximumBarColor
        {
            get
            {
                return (Color) GetValue(MaximumBarColorProperty);
            }
            set
            {
                SetValue(MaximumBarColorProperty, value);
            }
        }

        public Color HandleColor
        {
            get
            {
                return (Color)GetValue(HandleColorProperty);
            }
            set
            {
                SetValue(HandleColorProperty, value);
            }
        }


    }
}
