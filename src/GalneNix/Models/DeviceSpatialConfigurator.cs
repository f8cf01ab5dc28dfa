/*
 * Pairs a zoom with a direction; both factory methods build the pair through
 * DeviceSpatialConfiguratorBuilder.
 */
using GalneNix.Builder;

namespace GalneNix.Models
{
	public struct DeviceSpatialConfigurator
	{
		public DeviceZoom Zoom { get; private set; }

		public DeviceDirection Direction { get; private set; }

		public DeviceSpatialConfigurator(DeviceZoom zoom, DeviceDirection direction) : this()
		{
			Zoom = zoom;
			Direction = direction;
		}

		public static DeviceSpatialConfigurator FromDirectionZoom(DeviceZoom? zoom, string direction)
		{
			// A null zoom becomes default(DeviceZoom), whose Value 0 equals Front01, not
			// ZoomNotSet.
			var deviceZoom = zoom ?? default(DeviceZoom);
			return new DeviceSpatialConfiguratorBuilder().WithDirection(direction).WithZoom(deviceZoom).Build();
		}

		public static DeviceSpatialConfigurator CreateUnset()
		{
			// ZoomNotSet (-1) converts implicitly to DeviceZoom through DeviceZoomBuilder.
			return new DeviceSpatialConfiguratorBuilder().WithDirection(DeviceDirection.DirectionUnset).WithZoom(DeviceZoom.ZoomNotSet).Build();
		}
	}
}
