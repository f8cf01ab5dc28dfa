/*
 * Sends preset data to the backend's hearing-device presets endpoint. Updates go as a PUT to that
 * URL plus a slash and the preset's Id, and new presets go as a POST to the URL itself. Both
 * methods read the base URL from the URL service on every call, so a changed configuration is
 * picked up. Serialization and transport are left to the model backend service.
 */
using System;
using System.Threading.Tasks;
using GalneNix.Models.Backend;
using GalneNix.Services;
using Telravio.Core.Logging;

namespace GalneNix.Device.Services
{
	public class DevicePresetSendDataService : IDevicePresetSendDataService<PresetSend>
	{

        #region Properties / Constructor

        private readonly IBackendUrlService _backendUrlService;
        private readonly IModelBackendService _modelBackendService;

        public DevicePresetSendDataService( IBackendUrlService backendUrlService,
                                           IModelBackendService modelBackendService )
        {
            _modelBackendService = modelBackendService;
            _backendUrlService = backendUrlService;
        }
        #endregion

        #region Public Methods

        public async Task PutPresetAsync( PresetSend presetToBeUpdated )
        {
            var hearingDeviceSettingsUrl = HearingDeviceSettingsUrl();
            
            // The Uri is joined to the Id as text. For example, a base ending in /presets with Id
            // 7 targets /presets/7.
            await _modelBackendService.PutModel(hearingDeviceSettingsUrl + "/" + presetToBeUpdated.Id, presetToBeUpdated);
        }

        public async Task PostPresetAsync( PresetSend presetToBeCreated )
        {
            var hearingDeviceSettingsUrl = HearingDeviceSettingsUrl();
            await _modelBackendService.PostModel( hearingDeviceSettingsUrl,
                                                                   presetToBeCreated );

        }

        
        #endregion

        #region Private Methods

        private Uri HearingDeviceSettingsUrl()
        {
            return _backendUrlService.HearingDevicePresets;
        }

        #endregion

    }
}
