/*
 * Wraps a nullable integer id in a DevicePresetId; Build passes null on when WithId was never
 * called or was given null.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class DevicePresetIdBuilder
    {
        #region Private Members

        private int? _id;

        #endregion

        #region Public Methods

        public DevicePresetId Build()
        {
            return new DevicePresetId(_id);
        }

        public DevicePresetIdBuilder WithId(int? id)
        {
            _id = id;
            return this;
        }
        #endregion
    }
}
