/*
 * Fluent builder that holds one double and wraps it in a DeviceBalance. Without WithValue, Build
 * passes 0.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
    public class DeviceBalanceBuilder
    {
        double _value;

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
