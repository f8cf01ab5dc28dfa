/*
 * Wraps one string in a DeviceDirection; the value is null when WithValue was never called.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{

    #region Using

    #endregion

    public struct DeviceDirectionBuilder
    {
        private string _value;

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
