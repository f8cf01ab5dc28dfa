/*
 * Builds the PresetSend payload from a DevicePreset. The injected program factory converts the
 * base program to its backend form. Id, name, volume, balance and the spatial zoom and direction
 * are then copied into a PresetBuilder, which BuildSend finishes.
 */
using GalneNix.Models.Backend;
using GalneNix.Builder;
using GalneNix.Models;

namespace GalneNix.Factories
{
	public class DevicePresetSendFactory : IDevicePresetSendFactory<PresetSend>
    {
        private readonly IDeviceProgramFactory<Models.Backend.Program> _deviceProgramFactory;

		public DevicePresetSendFactory(IDeviceProgramFactory<Models.Backend.Program> deviceProgramFactory)
        {
            _deviceProgramFactory = deviceProgramFactory;
        }

        public PresetSend GetSendFrom(DevicePreset devicePreset)
        {
            var deviceProgram = devicePreset.BaseProgram;
            var programUri = _deviceProgramFactory.GetFrom(deviceProgram);

            var deviceSettings = devicePreset.Settings;
            var spatialConfigurator = deviceSettings.SpatialConfigurator;

            return new PresetBuilder()
				.WithId(devicePreset.Id)
				.WithName(devicePreset.Name)
				.WithBaseProgramUri(programUri)
                .WithVolume(deviceSettings.Volume)
                .WithBalance(deviceSettings.Balance)
                .WithSpatialZoom((int) (spatialConfigurator.Zoom))
				.WithSpatialDirection((string) (spatialConfigurator.Direction))
				.BuildSend();
        }
    }
}
