/*
 * Loads the user's journey object from the backend's journey URL through the model backend
 * service. It logs an error and returns null when nothing arrives.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using GalneNix.Models;
using Telravio.Core.Logging;

namespace GalneNix.Services
{
    public class JourneyBackendService: IJourneyBackendService
    {
        private const HttpStatusCode GetUserDataLoginExpired = (HttpStatusCode) 401;
        private const int GetUserDataInvalidBackendVersion = 604;

        private readonly IBackendUrlService _backendUrlProviderService;
        private readonly IBackendService _backendService;
        private readonly ISerializationService _serializationService;
        private readonly IUserDataBackendService _userDataService;
        private readonly IActivityIndicationService _acitivityIndicationService;
        private readonly IModelBackendService _modelBackendService;
            
        public JourneyBackendService(IModelBackendService modelBackendService, IUserDataBackendService userDataService, IBackendService backendService, ISerializationService serializationService, IBackendUrlService backendUrlService, IActivityIndicationService activityIndicationService)
        {
            _backendUrlProviderService = backendUrlService;
            _backendService = backendService;
            _serializationService = serializationService;
            _userDataService = userDataService;
            _acitivityIndicationService = activityIndicationService;
            _modelBackendService = modelBackendService;
        }

        public async Task<Journey> GetJourney()
        {
            var journeyUri = _backendUrlProviderService.JourneyUrl;
            // With isRetry false, a 401 can trigger one relogin and a retry. Offline, non-success
            // and caught exceptions all come back as null.
            var journeyObject  = await _modelBackendService.GetModelObject<Journey> (journeyUri,false);
            // Unlike GetInteractions, no empty object is substituted, so callers must handle null.
            if (journeyObject == null)
            {
                Log.Error("Got no journey");
                return null;
            }
            return journeyObject;
                
        }
    }
}
