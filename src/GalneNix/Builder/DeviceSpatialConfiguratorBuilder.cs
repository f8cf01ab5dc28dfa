/*
 * Pairs an already built zoom and direction into a DeviceSpatialConfigurator; any value not set
 * goes through at its type default.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class DeviceSpatialConfiguratorBuilder
    {
        #region Private Members
        private DeviceDirection _direction;
        private DeviceZoom _zoom;
        #endregion

        #region Public Methods
        public DeviceSpatialConfigurator Build()
        {
            // The constructor takes zoom first and direction second, the reverse of the field
            // order.
            return new DeviceSpatialConfigurator(_zoom, _direction);
        }

        public DeviceSpatialConfiguratorBuilder WithZoom(DeviceZoom value)
        {
            _zoom = value;
            return this;
        }

        public DeviceSpatialConfiguratorBuilder WithDirection(DeviceDirection direction)
        {
            _direction = direction;
            return this;
        }
        #endregion
    }
}
