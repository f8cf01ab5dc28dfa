/*
 * Pairs a zoom and a direction for spatial settings. Helpers build one from raw inputs or in an
 * explicitly unset state.
 */
using TeleCare.Hi.Builder;

namespace TeleCare.Hi.Models
{
    public struct DeviceSpatialConfigurator
    {
        public DeviceZoom Zoom { get;  private set; }
        public DeviceDirection Direction { get; private set; }

        public DeviceSpatialConfigurator(DeviceZoom zoom, DeviceDirection direction) : this()
        {
            Zoom = zoom;
            Direction = direction;
        }

        public static DeviceSpatialConfigurator FromDirectionZoom(DeviceZoom? zoom, string direction)
        {
            // A null zoom becomes new DeviceZoom(), whose Value is 0 (Front01), not ZoomNotSet.
            // Only CreateUnset gives -1 and an empty direction.
            var value = zoom ?? new DeviceZoom();
            
            return new DeviceSpatialConfiguratorBuilder().WithDirection(direction).WithZoom(value).Build();
        }

        public static DeviceSpatialConfigurator CreateUnset()
        {
            return new DeviceSpatialConfiguratorBuilder().WithDirection(DeviceDirection.DirectionUnset).WithZoom(DeviceZoom.ZoomNotSet).Build();
        }
    }
}
