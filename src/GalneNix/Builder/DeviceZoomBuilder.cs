/*
 * Wraps one integer in a DeviceZoom and passes 0 when no value was set; WithValue returns a copy
 * of this struct.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    #region Using

    #endregion

    public struct DeviceZoomBuilder
    {
        private int _value;

        public DeviceZoom Build()
        {
            return new DeviceZoom(_value);
        }

        public DeviceZoomBuilder WithValue(int value)
        {
            _value = value;
            return this;
        }
    }
}
