/*
 * Converts device presets between backend types and the app's DevicePreset model. Reads go through
 * a preset data service and a preset factory, and writes go through a separate send factory and
 * send data service. The type parameters are the backend read type, the backend send type, and the
 * setting type used by the read factory. Apart from its four injected collaborators, the service
 * keeps no state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TeleCare.Hi.Factories;
using TeleCare.Hi.Models;
using GalneNix.Device.Services;

namespace TeleCare.Hi.Services
{
    public class DevicePresetService<TBackendPreset, TBackendPresetSend, TBBackendPresetSetting> : IDevicePresetService
    {
        private readonly IDevicePresetDataService<TBackendPreset> _devicePresetDataService;
        private readonly IDevicePresetFactory<TBackendPreset, TBBackendPresetSetting> _devicePresetFactory;

        private readonly IDevicePresetSendDataService<TBackendPresetSend> _devicePresetSendDataService;
        private readonly IDevicePresetSendFactory<TBackendPresetSend> _devicePresetSendFactory;

        public DevicePresetService(
            IDevicePresetDataService<TBackendPreset> devicePresetDataService,
            IDevicePresetSendDataService<TBackendPresetSend> devicePresetSendDataService,
            IDevicePresetFactory<TBackendPreset, TBBackendPresetSetting> devicePresetFactory,
            IDevicePresetSendFactory<TBackendPresetSend> devicePresetSendFactory)
        {
            _devicePresetSendFactory = devicePresetSendFactory;
            _devicePresetSendDataService = devicePresetSendDataService;
            _devicePresetDataService = devicePresetDataService;

            _devicePresetFactory = devicePresetFactory;
        }

        /// <summary>
        /// Get the presets of the device
        /// </summary>
        /// <returns>The presets of the device, or an empty list</returns>
        public async Task<IEnumerable<DevicePreset>> GetPresetsAsync()
        {
            // A null result from the data service yields an empty list rather than null.
            var backendPresets = await _devicePresetDataService.GetPresetsAsync();
            var devicePresets = new List<DevicePreset>();

            if (backendPresets == null)
            {
                return devicePresets;
            }

            // Presets are converted one at a time, awaiting each factory call, so the output keeps
            // the backend order and has one entry per backend preset.
            foreach (TBackendPreset backendPreset in backendPresets)
            {
                DevicePreset devicePreset = await _devicePresetFactory.GetFromAsync(backendPreset);
                devicePresets.Add(devicePreset);
            }
            return devicePresets;
        }

        /// <summary>
        ///     Puts the preset to update.
        /// </summary>
        /// <returns>The preset to update.</returns>
        /// <param name="presetToUpdate">Preset to update.</param>
        public async Task PutPresetAsync(DevicePreset presetToUpdate)
        {
            // Put and Post convert the preset the same way and differ only in which data service
            // call receives it.
            TBackendPresetSend preset = _devicePresetSendFactory.GetSendFrom(presetToUpdate);
            await _devicePresetSendDataService.PutPresetAsync(preset);
        }

        /// <summary>
        ///     Posts the preset async.
        /// </summary>
        /// <returns>The preset async.</returns>
        /// <param name="presetToSend">Preset to send.</param>
        public async Task PostPresetAsync(DevicePreset presetToSend)
        {
            TBackendPresetSend preset = _devicePresetSendFactory.GetSendFrom(presetToSend);
            await _devicePresetSendDataService.PostPresetAsync(preset);
        }
    }
}
