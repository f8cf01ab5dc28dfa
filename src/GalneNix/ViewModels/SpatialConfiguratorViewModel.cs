/*
 * Holds the zoom and direction shown by the spatial configurator and sends each new value to the
 * device through IDeviceAccess. The WithoutSound setters update the same fields and raise change
 * notifications under the Zoom and Direction names without sending anything.
 */
using GalneNix.Models;
using Foundation.Core.BusinessLayer.Commands;
using GalneNix.Resources;
using GalneNix.Commands;

namespace GalneNix.ViewModels
{
    public class SpatialConfiguratorViewModel : BaseViewModel
    {
        readonly MyHearing.Core.IDeviceAccess _deviceAccess;

        /// <summary>
        /// Starts at -1. The setter sends nothing for that value, or when the value is unchanged.
        /// </summary>
        DeviceZoom _zoom = (DeviceZoom)(-1);
        public DeviceZoom Zoom
        {
            get => _zoom;
            set
            {
                if (!SetValue(ref _zoom, value))
                {
                    return;
                }

                if (object.Equals(_zoom.Value, -1))
                {
                    return;
                }

                _deviceAccess.SendIZoomCommand(_zoom.Value);
            }
        }

        DeviceDirection _direction = (DeviceDirection)"";
        public DeviceDirection Direction
        {
            get => _direction;
            set
            {
                if (!SetValue(ref _direction, value))
                {
                    return;
                }

                if (object.Equals(_direction.Value, ""))
                {
                    return;
                }

                // A null direction string becomes SPEAKER_OFF; any other string is looked up in
                // SlnfMapping.Commands, and the result is sent as an int. An empty value is caught
                // earlier and sends nothing.
                var slnfCmd = (string)_direction == null ? EnumSlnfState.SPEAKER_OFF : SlnfMapping.Commands[(string)_direction];
                _deviceAccess.SendSlnfCommand((int)slnfCmd);
            }
        }

        public string DirectionWithoutSound
        {
            set => SetValue(ref _direction, (DeviceDirection)value, nameof(Direction));
        }

        public DeviceZoom ZoomWithoutSound
        {
            set => SetValue(ref _zoom, value, nameof(Zoom));
        }

        public SpatialConfiguratorViewModel(MyHearing.Core.IDeviceAccess deviceAccess)
        {
            _deviceAccess = deviceAccess;
        }
    }
}
