/*
 * Converts between backend Preset records and app-side DevicePreset models in both directions.
 * Reading a preset awaits the injected program factory for its base program, builds DeviceSettings
 * from the preset's slider, balance, spatial and equalizer fields, and feeds everything into a
 * DevicePresetBuilder. The overload that also takes a SettingInteraction adds the accepted flag,
 * interaction URI and update date. Writing back asks the same program factory for the backend
 * program and fills a PresetBuilder, so both directions depend on that one factory's program
 * mapping.
 */
using System;
using System.Threading.Tasks;
using GalneNix.Models.Backend;
using GalneNix.Builder;
using GalneNix.Models;

namespace GalneNix.Factories
{
	public class DevicePresetFactory : DevicePresetFactoryBase, IDevicePresetFactory<Preset, SettingInteraction>
    {
        /// <summary>
        /// Shared program mapper: GetFromAsync resolves a preset's BaseProgram into a
        /// DeviceProgram, and GetFrom turns a DeviceProgram back into the backend program handed to
        /// WithBaseProgramUri.
        /// </summary>
        private readonly IDeviceProgramFactory<Models.Backend.Program> _deviceProgramFactory;

		public DevicePresetFactory(IDeviceProgramFactory<Models.Backend.Program> deviceProgramFactory)
        {
            _deviceProgramFactory = deviceProgramFactory;
        }

        public async Task<DevicePreset> GetFromAsync(Preset backendPreset, SettingInteraction settingInteraction)
        {
            var deviceProgram = await GetDeviceProgramAsync(backendPreset);
            var deviceSettings = BuildDeviceSettingsForPreset(backendPreset);

            // A null interaction is allowed; every interaction field read below is guarded by this
            // flag.
            var hasSettingInteraction = settingInteraction != null;

            var isRead = hasSettingInteraction && settingInteraction.ReadOnText != null;
            var isConfirmedAsSettingsGivenToEmployer = backendPreset.Accepted;
            // Either source is enough to mark the preset accepted: an interaction whose ReadOnText
            // is set, or the backend Accepted flag. For example, Accepted false with a read
            // interaction still gives true.
            var presetHasBeenAccepted = isRead || isConfirmedAsSettingsGivenToEmployer;
            // The interaction's own Uri takes precedence; with no interaction the link stored on
            // the backend preset is kept.
            var settingInteractionLink = hasSettingInteraction
                                             ? settingInteraction.Uri
                                             : backendPreset.SettingInteractionLink;

            var updateDate = backendPreset.UpdateDate;

			return new DevicePresetBuilder()
				.WithId(backendPreset.Id)
				.WithLink(backendPreset.Link)
				.WithName(backendPreset.Name)
				.WithSettings(deviceSettings)
				.WithBaseProgram(deviceProgram)
                .WithAcceptedFlag(presetHasBeenAccepted)
				.WithSettingInteractionUri(settingInteractionLink)
                .WithUpdateDateTime(updateDate)
				.Build();
		}
			
        private async Task<DeviceProgram> GetDeviceProgramAsync(Preset backendPreset)
        {
            return await _deviceProgramFactory.GetFromAsync(backendPreset.BaseProgram);
        }

        /// <summary>
        /// Builds the same id, link, name, settings and base program as the other overload, but
        /// never calls the builder for the accepted flag, interaction URI or update date.
        /// </summary>
        public async Task<DevicePreset> GetFromAsync(Preset backendPreset)
        {
            var deviceProgram = await GetDeviceProgramAsync(backendPreset);
            var deviceSettings = BuildDeviceSettingsForPreset(backendPreset);

            return new DevicePresetBuilder()
                .WithId(backendPreset.Id)
                .WithLink(backendPreset.Link)
                .WithName(backendPreset.Name)
                .WithSettings(deviceSettings)
                .WithBaseProgram(deviceProgram)
                .Build();
        }

        /// <summary>
        /// Link is written as both the URI and the link of the backend preset.
        /// </summary>
        public Preset GetFrom(DevicePreset devicePreset)
        {
            var deviceProgram = devicePreset.BaseProgram;
            var programUri = _deviceProgramFactory.GetFrom(deviceProgram);

            var deviceSettings = devicePreset.Settings;
            var spatialConfigurator = deviceSettings.SpatialConfigurator;

            // Volume and tinnitus are cast to int and passed through the same
            // GetSliderCompatibleValueForLittleEndianValue helper used when reading; volume is
            // then cast to DeviceVolume for the builder.
            var volumeLittleEndian = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue((int)(deviceSettings.Volume));
            var tinnitusValueLittleEndian = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue((int) (deviceSettings.Tinnitus));


            var updateDateTime = devicePreset.UpdateDateTime;

            return new PresetBuilder()
				.WithId(devicePreset.Id)
				.WithUri(devicePreset.Link)
				.WithLink(devicePreset.Link)
				.WithName(devicePreset.Name)
				.WithBaseProgramUri(programUri)
                .WithVolume((DeviceVolume)volumeLittleEndian)
                .WithTinnitus(tinnitusValueLittleEndian)
                .WithBalance(deviceSettings.Balance)
                .WithSpatialZoom((int) (spatialConfigurator.Zoom))
				.WithSpatialDirection((string) (spatialConfigurator.Direction))
				.WithAccepted(devicePreset.Accepted)
                .WithSettingInteractionLink(devicePreset.SettingInteractionUri)
                .WithUpdateDate(updateDateTime)
				.Build();
        }

  		/// <summary>
  		/// A null backend Tinnitus falls back to DeviceTinnitus.TinnitusSliderMiddleValue before
  		/// the slider conversion, while Volume is converted as is. Zoom and direction go through
  		/// the base class helper.
  		/// </summary>
  		private DeviceSettings BuildDeviceSettingsForPreset(Preset backendPreset)
		{
            var deviceSpatialConfigurator = CreateDeviceSpatialConfigurator(backendPreset);

			var volume = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue(backendPreset.Volume);
		    var tinnitus = DeviceSettings.GetSliderCompatibleValueForLittleEndianValue(backendPreset.Tinnitus ?? DeviceTinnitus.TinnitusSliderMiddleValue);
            var equalizer1 = backendPreset.Equalizer1;
            var equalizer2 = backendPreset.Equalizer2;
            var equalizer3 = backendPreset.Equalizer3;
		    var equalizer4 = backendPreset.Equalizer4;

			var deviceSettings = new DeviceSettingsBuilder()
			    .WithVolume(volume)
			    .WithTinnitus(tinnitus)
			    .WithBalance(backendPreset.Balance)
			    .WithSpatialConfigurator(deviceSpatialConfigurator)
				.WithEqualizer1(equalizer1)
				.WithEqualizer2(equalizer2)
			    .WithEqualizer3(equalizer3)
				.WithEqualizer4(equalizer4)
				.Build();

			return deviceSettings;
		}
	}
}
