/*
 * Builds a SpatialConfiguratorViewModel around a device access object, together with a direction
 * string and a zoom value that is turned into a DeviceZoom through DeviceZoomBuilder.
 */
using MyHearing.Core;
using GalneNix.Models;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class SpatialConfiguratorViewModelBuilder
    {
        private int _zoomValue;
        private string _directionValue;
        private IDeviceAccess _deviceAccess;

        public SpatialConfiguratorViewModel Build()
        {
            // The zoom goes through DeviceZoomBuilder rather than straight into the view model;
            // when unset, it is built from 0.
            var deviceZoom = new DeviceZoomBuilder()
                .WithValue(_zoomValue)
                .Build();

            // Both values go into the WithoutSound properties, which are set after construction
            // with the device access.
            return new SpatialConfiguratorViewModel(_deviceAccess)
			{
                ZoomWithoutSound = deviceZoom,
                DirectionWithoutSound = _directionValue
			};
        }

        public SpatialConfiguratorViewModelBuilder WithZoom(int zoomValue)
        {
            _zoomValue = zoomValue;
            return this;
        }

        public SpatialConfiguratorViewModelBuilder WithDirection(string directionValue)
        {
            _directionValue = directionValue;
            return this;
        }

        public SpatialConfiguratorViewModelBuilder WithDeviceAccess(IDeviceAccess deviceAccess)
        {
            _deviceAccess = deviceAccess;
            return this;
        }
    }
}
