/*
 * Exposes a device's DeviceId through a read-only property.
 */
namespace GalneNix.Device.Identification
{
    public interface IDeviceIdProvider
    {
        DeviceId DeviceId { get; }
    }
}
