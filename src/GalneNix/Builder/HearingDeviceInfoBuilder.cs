/*
 * Pairs a manufacturer string and a model string into a HearingDeviceInfo, leaving null for any
 * part not set.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    /// <summary>
    /// Builder for HearingDeviceInfo class
    /// </summary>
    public struct HearingDeviceInfoBuilder
    {
        #region Private Members
        private string _manufacturer;
        private string _model;
        #endregion

        #region Public Methods

        public HearingDeviceInfo Build()
        {
            return new HearingDeviceInfo(_manufacturer, _model);
        }

        public HearingDeviceInfoBuilder WithManufacturer(string manufacturer)
        {
            _manufacturer = manufacturer;
            // This returns a copy of the struct, so keep using the returned value; a builder
            // stored earlier will not see calls made later on the copy.
            return this;
        }

        public HearingDeviceInfoBuilder WithModel(string model)
        {
            _model = model;
            return this;
        }
        #endregion
    }
}
