/*
 * Builds a DeviceDirection from one string. Because the builder is a struct, WithValue returns a
 * copy, so the chain's result holds the value and the original variable may not.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
    public struct DeviceDirectionBuilder
    {
        string _value;

        public DeviceDirection Build()
        {
            return new DeviceDirection(_value);
        }

        public DeviceDirectionBuilder WithValue(string value)
        {
            _value = value;
            return this;
        }
    }
}
