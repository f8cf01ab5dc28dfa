/*
 * Collects two DeviceSettings, an update flag, a link, a name and an optional program number, then
 * passes them to the FittingData constructor. Because this is a struct, each With call changes the
 * builder it is called on and returns a copy. Chains work, but a stored builder and a returned one
 * can differ afterwards.
 */
using GalneNix.Models;
using GalneNix.Services.Data;

namespace GalneNix.Builder
{
    public struct FittingDataBuilder
    {
        #region Private Members
        private DeviceSettings _deviceSettings;
        private bool _shouldUpdate;
        private string _name;
        /// <summary>
        /// Nullable, so a missing number reaches FittingData as null rather than 0;
        /// WithProgramNumber only ever sets a real integer.
        /// </summary>
        private int? _programNumber;
        private string _link;
        private DeviceSettings _defaultSettings;
        #endregion

        #region Public Methods
        public FittingData Build()
        {
            return new FittingData(_deviceSettings, _defaultSettings, _shouldUpdate, _link, _name, _programNumber);
        }

        public FittingDataBuilder WithSettings(DeviceSettings deviceSettings)
        {
            _deviceSettings = deviceSettings;
            return this;
        }

        public FittingDataBuilder WithShouldUpdate(bool shouldUpdate)
        {
            _shouldUpdate = shouldUpdate;
            return this;
        }

        public FittingDataBuilder WithName(string name)
        {
            _name = name;
            return this;
        }

        public FittingDataBuilder WithProgramNumber(int programNumber)
        {
            _programNumber = programNumber;
            return this;
        }

        public FittingDataBuilder WithLink(string link)
        {
            _link = link;
            return this;
        }

        public FittingDataBuilder WithDefaultSettings(DeviceSettings defaultSettings)
        {
            _defaultSettings = defaultSettings;
            return this;
        }

        #endregion
    }
}
