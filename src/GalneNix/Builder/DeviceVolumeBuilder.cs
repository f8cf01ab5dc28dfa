/*
 * Wraps one double in a DeviceVolume; Build gives 0 when WithValue was never called, and the
 * builder can be reused for more volumes.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class DeviceVolumeBuilder
    {
        #region Private Members

        private double _value;

        #endregion

        #region Public Methods

        public DeviceVolume Build()
        {
            return new DeviceVolume(_value);
        }

        public DeviceVolumeBuilder WithValue(double value)
        {
            _value = value;
            return this;
        }
        #endregion
    }
}
