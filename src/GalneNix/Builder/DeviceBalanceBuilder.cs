/*
 * Fluent builder passing a double balance value to the DeviceBalance constructor; the value is 0
 * unless WithValue is called.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class DeviceBalanceBuilder
    {
        private double _value;

        public DeviceBalance Build()
        {
            return new DeviceBalance(_value);
        }

        public DeviceBalanceBuilder WithValue(double value)
        {
            _value = value;

            return this;
        }
    }
}
