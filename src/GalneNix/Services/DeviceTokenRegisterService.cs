/*
 * Stores push and VoIP device tokens locally and registers them with the backend as a JSON body,
 * authorised with the user's access token. Saving a non-empty token triggers registration when it
 * differs from the stored token, or when the stored DeviceRegisterationRequired flag is true. A
 * successful POST clears that flag, so after a failed one, saving even the same token registers
 * again. RegisterDeviceTokenEventually registers only when an access token exists.
 */
using System.Net.Http;
using System.Threading.Tasks;
using GalneNix.Exceptions;
using Xamarin.Forms;
using Telravio.Core.Logging;
using GalneNix.Services.Interfaces;

namespace GalneNix.Services
{
    public class DeviceTokenRegisterService : IDeviceTokenRegisterService
    {
        private readonly IBackendUrlService _backendUrlService;
        private readonly IBackendService _backendService;
        private readonly IUserDataBackendService _userDataBackendService;
        private readonly ICultureService _cultureService;
        private readonly ILocalValueStoreService _localValueStore;
        private readonly IPackagePlatformService _packagePlatformService;
        private bool _isTokenUpdated;
        private bool _isVoipTokenUpdated;
        private readonly IBrandService _brandService;

        public DeviceTokenRegisterService(IBackendUrlService backendUrlService,
            IBackendService backendService,
            IUserDataBackendService userDataBackendService,
            ICultureService cultureService,
            ILocalValueStoreService localValueStore,
            IBrandService brandService,
            IPackagePlatformService packagePlatformService)
        {
            _brandService = brandService;
            _backendUrlService = backendUrlService;
            _backendService = backendService;
            _userDataBackendService = userDataBackendService;
            _cultureService = cultureService;
            _localValueStore = localValueStore;
            _packagePlatformService = packagePlatformService;
        }

        public async Task RegisterDeviceTokenEventually()
        {
            if (_userDataBackendService.AccessToken != null)
            {
                await RegisterDeviceToken();
            }
        }

        public async Task RegisterDeviceToken()
        {
            var deviceToken = _localValueStore.ReadStringValue("PushDeviceToken");
            var voIpToken = _localValueStore.ReadStringValue("VoIPPushDeviceToken");

            // Registration proceeds if either token is present; a missing token is written into
            // the JSON as an empty value.
            if (!string.IsNullOrEmpty(deviceToken) || !string.IsNullOrEmpty(voIpToken))
            {

                var url = _backendUrlService.RegisterDeviceToken;
                var cultureInfo = _cultureService.GetCurrentCultureInfo().Name;

                string deviceType;

                // Any platform other than iOS is reported as ANDROID.
                if (Xamarin.Forms.Device.OS == TargetPlatform.iOS) deviceType = "IOS";
                else deviceType = "ANDROID";


                var brandType = _brandService.AppBrand;
                var osVersion = _packagePlatformService.OSVersion;

                // Doubled braces produce literal JSON braces in the interpolated string. The time
                // zone is always sent as Europe/Paris.
                string jsonToken =
                    $"{{\"deviceToken\":\"{deviceToken}\",\"deviceType\":\"{deviceType}\",\"deviceTimeZone\":\"{"Europe/Paris"}\",\"locale\":\"{cultureInfo}\",\"appBrandingType\":\"{brandType}\",\"voipToken\":\"{voIpToken}\",\"osVersion\":\"{osVersion}\"}}";

                HttpResponseMessage response = await _backendService.PostJsonStringAsync(url, jsonToken,
                    _userDataBackendService.AccessToken);

                // On failure the error is logged and the method returns, leaving
                // DeviceRegisterationRequired as it was.
                if (!response.IsSuccessStatusCode)
                {
                    Log.Exception(new BackendException(response, "failureAtRegistration"));
                    return;
                }

                _localValueStore.StoreBoolValue("DeviceRegisterationRequired", false);
                Log.Message("newToken registration succeeded");
            }
        }

        public void SaveDeviceToken(string token)
        {
            // The old value is read before the store is overwritten, so the event step can tell
            // whether the token changed.
            var oldToken = _localValueStore.ReadStringValue("PushDeviceToken");

            if (!string.IsNullOrEmpty(token))
            {
                _localValueStore.StoreStringValue("PushDeviceToken", token);
                _isTokenUpdated = true;
            }
            // This is called even for empty tokens; the event step returns early for those.
            RaiseDeviceTokenChangedEvent(token, oldToken);
        }

        public void SaveVoIPDeviceToken(string token)
        {
            var oldToken = _localValueStore.ReadStringValue("VoIPPushDeviceToken");

            if (!string.IsNullOrEmpty(token))
            {
                _localValueStore.StoreStringValue("VoIPPushDeviceToken", token);
                _isVoipTokenUpdated = true;
            }
            RaiseDeviceTokenChangedEvent(token, oldToken);
        }

        private void RaiseDeviceTokenChangedEvent(string newToken, string oldToken)
        {
            if (string.IsNullOrEmpty(newToken))
            {
                return;
            }

            var deviceRegisterationRequired = _localValueStore.ReadBoolValue("DeviceRegisterationRequired");
            // A missing flag entry counts as not required.
            var isRequired = deviceRegisterationRequired != null && (bool) deviceRegisterationRequired;
            if (string.Equals(newToken, oldToken) && !isRequired)
            {
                return;
            }

            // The flag is set before registering so it remains set if registration fails.
            // RegisterDeviceToken is not awaited, so this method returns before the request
            // finishes.
            _localValueStore.StoreBoolValue("DeviceRegisterationRequired", true);
            RegisterDeviceToken();
        }
    }
}
