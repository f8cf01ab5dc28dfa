/*
 * Holds left, right and a final hearing device in public fields.
 */
namespace GalneNix.Models
{
    public struct HearingDevicesTuple
    {
        public HearingDevice leftDevice;

        public HearingDevice rightDevice;

        public HearingDevice finalDevice;
    }
}
