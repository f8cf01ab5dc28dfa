/*
 * Fluent builder that stores one volume number and wraps it in a new DeviceVolume each time Build
 * is called; if no value is set, it is 0.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
    public class DeviceVolumeBuilder
    {
        private double _value;

        public DeviceVolume Build()
        {
            return new DeviceVolume(_value);
        }

        public DeviceVolumeBuilder WithValue(double value)
        {
            _value = value;
            return this;
        }

    }
}
