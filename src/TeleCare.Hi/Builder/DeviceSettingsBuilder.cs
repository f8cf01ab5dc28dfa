/*
 * Fluent builder that collects hearing-device settings and creates a DeviceSettings in Build.
 * Volume, balance, tinnitus and the four equalizer bands are each wrapped by passing the raw
 * number through that value's own builder. The spatial configurator and the two flags are stored
 * exactly as given. Setters may be called in any order or repeated, and the last call wins. A
 * field that is never set reaches the constructor as its type's default, except tinnitus, which
 * the constructor presets to the slider's middle value.
 */
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Builder
{
    public class DeviceSettingsBuilder
    {
        private DeviceVolume _volume;
        private DeviceBalance _balance;
        private DeviceSpatialConfigurator _spatialConfigurator;
        private bool _isPersistent;
        private DeviceTinnitus _tinnitus;
        private bool _createdByHcp;
        private DeviceBandEqualizer _equalizer1;
        private DeviceBandEqualizer _equalizer2;
        private DeviceBandEqualizer _equalizer3;
        private DeviceBandEqualizer _equalizer4;

        public DeviceSettingsBuilder()
        {
            // Presets tinnitus so that a Build without WithTinnitus still carries a tinnitus
            // object at DeviceTinnitus.TinnitusSliderMiddleValue rather than a default.
            _tinnitus = new DeviceTinnitusBuilder().WithValue(DeviceTinnitus.TinnitusSliderMiddleValue).Build();
        }

        public DeviceSettings Build()
        {
            // Build reads the current fields without resetting them, so one builder can Build
            // repeatedly and later With calls affect only later results. The argument order must
            // match the DeviceSettings constructor, where tinnitus comes before the two flags.
            return new DeviceSettings(_volume, _balance, _spatialConfigurator, _tinnitus, _isPersistent, _createdByHcp, _equalizer1, _equalizer2, _equalizer3, _equalizer4);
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
            // The int is widened to double for DeviceTinnitusBuilder.WithValue and replaces the
            // middle-value default set in the constructor.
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
            // Each band setter builds a fresh DeviceBandEqualizer, and bands 2 to 4 follow the
            // same pattern; any band not set reaches Build as its default.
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
    }
}
