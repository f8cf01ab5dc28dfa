/*
 * Assembles a DeviceSettings from raw numbers and flags, wrapping each number in its own value
 * type through the matching small builder: volume and balance as doubles, tinnitus and the four
 * band equalizers as integers. The constructor seeds tinnitus with the slider middle value, so
 * settings built without WithTinnitus still carry that value. Volume, balance, the spatial
 * configurator and the equalizers stay at their type defaults until set. Each With call stores on
 * this instance and returns it, and Build passes everything to the DeviceSettings constructor.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    #region Using

    #endregion

    public class DeviceSettingsBuilder
    {
        #region Fields
        private DeviceBalance _balance;
        private bool _createdByHcp;
        private DeviceBandEqualizer _equalizer1;
        private DeviceBandEqualizer _equalizer2;
        private DeviceBandEqualizer _equalizer3;
        private DeviceBandEqualizer _equalizer4;
        private bool _isPersistent;
        private DeviceSpatialConfigurator _spatialConfigurator;
        private DeviceTinnitus _tinnitus;
        private DeviceVolume _volume;

        #endregion

        #region Constructor

        public DeviceSettingsBuilder()
        {
            // Runs for every new builder and makes DeviceTinnitus.TinnitusSliderMiddleValue the
            // default that WithTinnitus replaces.
            _tinnitus = new DeviceTinnitusBuilder().WithValue(DeviceTinnitus.TinnitusSliderMiddleValue).Build();
        }

        #endregion

        #region Public methods

        public DeviceSettings Build()
        {
            // Argument order is volume, balance, spatial configurator, tinnitus, persistence flag,
            // HCP flag, then equalizers 1 to 4.
            return new DeviceSettings(_volume, _balance, _spatialConfigurator, _tinnitus, _isPersistent, _createdByHcp,
                                      _equalizer1, _equalizer2, _equalizer3, _equalizer4);
        }

        public DeviceSettingsBuilder WithVolume(double volumeValue)
        {
            _volume = new DeviceVolumeBuilder().WithValue(volumeValue).Build();
            return this;
        }

        public DeviceSettingsBuilder WithBalance(double balanceValue)
        {
            _balance = new DeviceBalanceBuilder().WithValue(balanceValue).Build();
            return this;
        }

        public DeviceSettingsBuilder WithSpatialConfigurator(DeviceSpatialConfigurator deviceSpatialConfigurator)
        {
            _spatialConfigurator = deviceSpatialConfigurator;
            return this;
        }

        public DeviceSettingsBuilder WithIsPersistent(bool isPersistent)
        {
            _isPersistent = isPersistent;
            return this;
        }

        public DeviceSettingsBuilder WithTinnitus(int tinnitus)
        {
            // The integer widens to the double that DeviceTinnitusBuilder stores, so 5 becomes
            // 5.0.
            _tinnitus = new DeviceTinnitusBuilder().WithValue(tinnitus).Build();
            return this;
        }

        public DeviceSettingsBuilder WithIsCreatedByHCP(bool createdByHcp)
        {
            _createdByHcp = createdByHcp;
            return this;
        }

        public DeviceSettingsBuilder WithEqualizer1(int equalizer1)
        {
            // Each equalizer slot gets a fresh wrapper; the four equalizer methods differ only in
            // the field they fill.
            _equalizer1 = new DeviceBandEqualizerBuilder().WithBandEqualizer(equalizer1).Build();
            return this;
        }

        public DeviceSettingsBuilder WithEqualizer2(int equalizer2)
        {
            _equalizer2 = new DeviceBandEqualizerBuilder().WithBandEqualizer(equalizer2).Build();
            return this;
        }

        public DeviceSettingsBuilder WithEqualizer3(int equalizer3)
        {
            _equalizer3 = new DeviceBandEqualizerBuilder().WithBandEqualizer(equalizer3).Build();
            return this;
        }

        public DeviceSettingsBuilder WithEqualizer4(int equalizer4)
        {
            _equalizer4 = new DeviceBandEqualizerBuilder().WithBandEqualizer(equalizer4).Build();
            return this;
        }
        #endregion
    }
}
