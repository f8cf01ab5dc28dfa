/*
 * Wraps one double in a DeviceTinnitus; because this is a struct, each With call returns a copy
 * holding the value.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public struct DeviceTinnitusBuilder
    {
        private double _value;

        public DeviceTinnitus Build()
        {
            return new DeviceTinnitus(_value);
        }

        public DeviceTinnitusBuilder WithValue(double value)
        {
            _value = value;
            return this;
        }
    }
}
