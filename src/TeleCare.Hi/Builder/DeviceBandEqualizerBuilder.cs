/*
 * Fluent builder that stores one int and passes it to a DeviceBandEqualizer on Build. The value
 * stays 0 when WithBandEqualizer is never called.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
    public class DeviceBandEqualizerBuilder
    {
        int _value;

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
