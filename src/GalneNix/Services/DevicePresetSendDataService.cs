/*
 * Sends hearing device presets to the backend. An update goes as a PUT to the presets URL with the
 * preset's Id appended. A new preset goes as a POST to the bare presets URL. Both methods read the
 * URL from the backend URL service on each call and pass the request to the model backend service.
 */
using System;
using System.Threading.Tasks;
using Acoustic.Core;
using GalneNix.Models.Backend;

namespace GalneNix.Services
{
    public class DevicePresetSendDataService : IDevicePresetSendDataService<PresetSend>
    {
        readonly IBackendUrlService _backendUrlService;
        readonly IModelBackendService _modelBackendService;

        public DevicePresetSendDataService(IBackendUrlService backendUrlService, IModelBackendService modelBackendService)
        {
            _modelBackendService = modelBackendService;
            _backendUrlService = backendUrlService;

        }

        public async Task PutPresetAsync(PresetSend presetToBeUpdated)
        {

            var url = HearingDeviceSettingsUrl();
			// Joining the Uri with a string uses its text form, so a base of .../presets and Id 7
			// give .../presets/7.
			var URLmitIdent = url + "/" + presetToBeUpdated.Id;

			await _modelBackendService.PutModel(URLmitIdent, presetToBeUpdated);

        }

		public async Task PostPresetAsync(PresetSend presetToBeCreated)
        {
			var url = HearingDeviceSettingsUrl();

            await _modelBackendService.PostModel(url, presetToBeCreated, false);
        }

        Uri HearingDeviceSettingsUrl()
        {
            return _backendUrlService.HearingDevicePresets;
        }
    }
}
