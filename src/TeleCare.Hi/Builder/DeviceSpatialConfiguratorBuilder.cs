/*
 * Fluent builder that keeps a zoom and a direction exactly as given and passes both to the
 * DeviceSpatialConfigurator constructor in Build. A value that is not set is passed as its type's
 * default, and Build can be called repeatedly.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
    public class DeviceSpatialConfiguratorBuilder
    {
        private DeviceZoom _zoom;
        private DeviceDirection _direction;

        public DeviceSpatialConfigurator Build()
        {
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
    }
}
