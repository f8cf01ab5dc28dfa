/*
 * Wraps a tinnitus slider value as a double on a 0 to 15 scale. Integer division makes the middle
 * value 7. Converting to int truncates, so 7.9 becomes 7.
 */
namespace TeleCare.Hi.Models
{
    public struct DeviceTinnitus
    {
        public const int TinnitusSliderMaxValue = 15;
        public const int TinnitusSliderMinValue = 0;
        public static readonly int TinnitusSliderMiddleValue = (TinnitusSliderMaxValue - TinnitusSliderMinValue) / 2;

        public double Value { get; private set; }

        public DeviceTinnitus(double value) : this()
        {
            Value = value;
        }


        public static implicit operator int(DeviceTinnitus deviceTinnitus)
        {
            return (int)deviceTinnitus.Value;
        }

    }
}
