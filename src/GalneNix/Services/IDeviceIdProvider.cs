/*
 * Supplies this device's DeviceId through a read-only property.
 */
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface IDeviceIdProvider
    {
        DeviceId DeviceId { get; }
    }
}
