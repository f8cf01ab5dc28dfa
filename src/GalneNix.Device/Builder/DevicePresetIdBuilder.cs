/*
 * Fluent builder: WithId stores a nullable id and returns the same builder for chaining, and Build
 * wraps the stored id in a DevicePresetId.
 */
using GalneNix.Device.Models;

namespace GalneNix.Device.Builder
{
    public class DevicePresetIdBuilder
    {
        private int? _id;

        public DevicePresetId Build()
        {
            return new DevicePresetId(_id);
        }

        public DevicePresetIdBuilder WithId(int? id)
        {
            this._id = id;
            return this;
        }
    }
}
