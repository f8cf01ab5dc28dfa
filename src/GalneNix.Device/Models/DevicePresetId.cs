/*
 * Struct holding an optional integer preset id that can be set only through its constructor.
 */
using GalneNix.Device.Builder;

namespace GalneNix.Device.Models
{
    public struct DevicePresetId
    {
        public int? Value { get; private set; }

        public DevicePresetId(int? value) : this()
        {
            Value = value;
        }
    }
}
