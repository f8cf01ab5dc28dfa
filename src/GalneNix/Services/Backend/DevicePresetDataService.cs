/*
 * Loads the list of presets from the backend. The URL comes from IBackendUrlService, and
 * IModelBackendService fetches it and turns it into Presets. A missing response becomes an empty
 * list instead of null.
 */
using Telravio.Core.Logging;
using GalneNix.Models.Backend;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalneNix.Services.Backend
{
    public class DevicePresetDataService : IDevicePresetDataService<Preset>
    {
        #region Fields

        private readonly IBackendUrlService _backendUrlService;
        private readonly IModelBackendService _modelBackendService;

        #endregion Fields

        #region Constructors

        public DevicePresetDataService(IBackendUrlService backendUrlService,
            IModelBackendService modelBackendService)
        {
            _modelBackendService = modelBackendService;
            _backendUrlService = backendUrlService;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Returns the backend list as it is, so an empty or null ListOfPresets passes straight
        /// through. Only a null response object is logged as an error and replaced with a new empty
        /// list.
        /// </summary>
        public async Task<IEnumerable<Preset>> GetPresetsAsync()
        {
            var presetUrl = HearingDeviceSettingsUrl();
            var presetLightBackend = await _modelBackendService.GetModelObject<Presets>(presetUrl, false);
            if (presetLightBackend == null)
            {
                Log.Error("Got no preset");
                return new List<Preset>();
            }
            return presetLightBackend.ListOfPresets;
        }        

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Reads HearingDevicePresets on every call, so the URL is never cached in this class.
        /// </summary>
        private Uri HearingDeviceSettingsUrl()
        {
            return _backendUrlService.HearingDevicePresets;
        }

        #endregion Private Methods
    }
}
