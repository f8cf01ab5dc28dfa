/*
 * Bridges backend preset types and the app's DevicePreset model. Reading fetches backend presets
 * and converts each one through the preset factory. Writing converts a DevicePreset to the send
 * type and puts or posts it through the send data service. The three type parameters only select
 * which generic factories and data services are injected; the class never inspects their values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Factories;
using GalneNix.Models;

namespace GalneNix.Services
{
    public class DevicePresetService<TBackendPreset, TBackendPresetSend, TBBackendPresetSetting> : IDevicePresetService
    {
        private readonly IDevicePresetDataService<TBackendPreset> _devicePresetDataService;
        private readonly IDevicePresetFactory<TBackendPreset, TBBackendPresetSetting> _devicePresetFactory;

        private readonly IDevicePresetSendDataService<TBackendPresetSend> _devicePresetSendDataService;
        private readonly IDevicePresetSendFactory<TBackendPresetSend> _devicePresetSendFactory;

        public DevicePresetService(IDevicePresetDataService<TBackendPreset> devicePresetDataService,
            IDevicePresetSendDataService<TBackendPresetSend> devicePresetSendDataService,
            IDevicePresetFactory<TBackendPreset, TBBackendPresetSetting> devicePresetFactory,
            IDevicePresetSendFactory<TBackendPresetSend> devicePresetSendFactory)
        {
            _devicePresetSendFactory = devicePresetSendFactory;
            _devicePresetSendDataService = devicePresetSendDataService;
            _devicePresetDataService = devicePresetDataService;
            _devicePresetFactory = devicePresetFactory;
        }

        public async Task<IEnumerable<DevicePreset>> GetPresetsAsync()
        {
            var presets = await _devicePresetDataService.GetPresetsAsync();
            var devicePresets = new List<DevicePreset>();
            // A null backend result gives an empty list rather than null.
            if (presets == null)
            {
                return devicePresets;
            }

            // Conversions are awaited one at a time, so the output keeps the backend's order.
            foreach (var preset in presets)
            {
                var devicePreset = await _devicePresetFactory.GetFromAsync(preset);
                devicePresets.Add(devicePreset);
            }

            return devicePresets;
        }

        /// <summary>
        /// Put and Post build the payload with the same send factory and differ only in the
        /// data-service call.
        /// </summary>
        public async Task PutPresetAsync(DevicePreset presetToUpdate)
        {
            var presetSend = _devicePresetSendFactory.GetSendFrom(presetToUpdate);
            await _devicePresetSendDataService.PutPresetAsync(presetSend);
        }

        public async Task PostPresetAsync(DevicePreset presetToSend)
        {
            var presetSend = _devicePresetSendFactory.GetSendFrom(presetToSend);
            await _devicePresetSendDataService.PostPresetAsync(presetSend);
        }
    }
}
