/*
 * Wraps a zoom level as an int, with named levels and implicit conversions both ways. ZoomNotSet
 * is -1 because 0 is already Front01, which is also what default(DeviceZoom) holds.
 */
using TeleCare.Hi.Builder;

namespace TeleCare.Hi.Models
{
    public struct DeviceZoom
    {
        public const int ZoomNotSet = -1;
        public const int Front01 = 0;
        public const int Front04 = 2;
        public const int Front06 = 5;
        public const int Front08 = 8;
        public const int Front11 = 10;
        public int Value { get; private set; }
        
        public DeviceZoom(int value) : this()
        {
            Value = value;
        }

        public static implicit operator DeviceZoom(int value)
        {
            return new DeviceZoomBuilder().WithValue(value).Build();
        }

        public static implicit operator int(DeviceZoom zoom)
        {
            return zoom.Value;
        }
    }
}
