/*
 * Builds a DeviceDeviceSelection from a single persistence flag, which stays false unless
 * WithPersistentConfiguration sets it.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public struct DeviceDeviceSelectionBuilder
    {
        private bool _isPersistentConfiguration;

        public DeviceDeviceSelection Build()
        {
            return new DeviceDeviceSelection(_isPersistentConfiguration);
        }

        public DeviceDeviceSelectionBuilder WithPersistentConfiguration(bool isPersistentConfiguration)
        {
            _isPersistentConfiguration = isPersistentConfiguration;
            // Because this is a struct, a copy comes back, so chain from the returned value.
            return this;
        }
    }
}
