/*
 * Fluent builder passing an int equalizer value to the DeviceBandEqualizer constructor; the value
 * is 0 unless WithBandEqualizer is called.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class DeviceBandEqualizerBuilder
    {
        private int _value;

        public DeviceBandEqualizer Build()
        {
            return new DeviceBandEqualizer(_value);
        }

        public DeviceBandEqualizerBuilder WithBandEqualizer(int equalizer)
        {
            _value = equalizer;

            return this;
        }
    }
}
