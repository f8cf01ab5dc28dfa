/*
 * Signs a user in against the backend and records the resulting session. A web code login posts
 * the code with a freshly generated password, receives the user, stores the credentials and then
 * runs the password-grant Login. That Login saves the access token and its expiry into the user
 * data service. Login also drives the deep link service's LogicState: ready after a success
 * response and not ready after any failure, so pending deep links wait until a session exists.
 * Device token registration and the connected-on date are started after login without waiting for
 * them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using GalneNix.Models;

using GalneNix.Exceptions;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace GalneNix.Services
{
    public class AuthBackendService : IAuthBackendService
    {
        #region Private members

        private readonly IBackendService _backendService;
        private readonly IBackendUrlService _backendUrlService;
        private readonly IConfigurationService _configurationService;
        private readonly IUserDataBackendService _userDataService;
        private readonly ISerializationService _serializationService;
        private readonly ICultureService _cultureService;
        private readonly ICredentialService _credentialGenerationService;
        private readonly IDeviceTokenRegisterService _deviceTokenRegisterService;
        private readonly IDeepLinkResolvingService _deepLinkResolvingService;
        private readonly ILocalValueStoreService _localValueStoreService;

        private readonly SatisfactionMetaDataService _satisfactionMetaDataService;

        public AuthBackendService(IBackendService backendService,
            IBackendUrlService backendUrlService,
            IConfigurationService configurationService,
            IUserDataBackendService userDataBackendService,
            ISerializationService serializationService,
            ICultureService cultureService, 
            ICredentialService credentialGenerationService,
            IDeviceTokenRegisterService deviceTokenRegisterService,
            IDeepLinkResolvingService deepLinkResolvingService,
            ILocalValueStoreService localValueStoreService,
            SatisfactionMetaDataService satisfactionMetaDataService)
        {
            _localValueStoreService = localValueStoreService;
            _backendService = backendService;
            _backendUrlService = backendUrlService;
            _configurationService = configurationService;
            _userDataService = userDataBackendService;
            _serializationService = serializationService;
            _cultureService = cultureService;
            _credentialGenerationService = credentialGenerationService;
            _deviceTokenRegisterService = deviceTokenRegisterService;
            _deepLinkResolvingService = deepLinkResolvingService;
            _satisfactionMetaDataService = satisfactionMetaDataService;
        }

        #endregion

        /// <summary>
        /// Sends a password-grant token request, form encoded with a fixed client id. On a success
        /// status, the token and its expiry come from the parsed response, and CurrentUser is
        /// replaced by a User that holds only the username. A non-success status throws
        /// BackendException after logic is marked not ready.
        /// </summary>
        public async Task Login(string username, string password)
        {
            var url = _backendUrlService.LoginUrl;

            var args = new Dictionary<string, string>
            {                
                { "username", username },
                { "password", password },                
                { "grant_type", "password" },
                { "client_id", "mobile-application" },
            };

            var loginResponse = await _backendService.PostFormEncodedDictionaryAsync(url, args);
            if (loginResponse.IsSuccessStatusCode)
            {
                var responseContent = await loginResponse.Content.ReadAsStringAsync();

                var loginResponseObject = await _serializationService.ParseJsonStringAsync<Models.LoginResponse>(responseContent);
                if (loginResponseObject != null)
                {
                    _userDataService.AccessToken = loginResponseObject.AccessToken;
                    // ExpiresIn is taken as seconds from now; for example, 3600 gives an expiry
                    // one hour after the current UTC time.
                    _userDataService.SetAccessTokenExpirationDateFromSeconds(loginResponseObject.ExpiresIn);
                    _userDataService.CurrentUser = new Models.User { Username = username };
                }
                // Reached for every success status, including when the body parsed to null and no
                // token was stored.
                _deepLinkResolvingService.LogicState = LogicState.ReadyForDeepLinks;
            }
            else
            {
                _deepLinkResolvingService.LogicState = LogicState.NotReady;
                throw new BackendException(loginResponse, "failure at login");
            }
        }

        /// <summary>
        /// The generated password is the only secret involved: it is sent with the web code, saved
        /// with the returned username, then reused for the token request. Credentials are saved
        /// before Login runs, so they stay stored even if Login then throws.
        /// </summary>
        public async Task LoginWithWebCodeAndStoreCredentials(string webCode)
        {
            var webCodeForLogin = webCode;
            var password = _credentialGenerationService.GeneratePassword();

            var maybeLogin = await LoginWithWebCode(webCodeForLogin, password);

            if (maybeLogin.IsValid)
            {
                var loginResult = maybeLogin.Object;
                _credentialGenerationService.SaveCredentials(loginResult.Username, password);
                await Login(loginResult.Username, password);

                // Register device token but dont care about the outcome
#pragma warning disable 4014
                _satisfactionMetaDataService.StoreConnectedOnDate();

                // An async void call that returns at its first await. The BackendException and
                // WebException it catches are logged there rather than reaching this caller.
                RegisterDeviceToken();
#pragma warning restore 4014
            }
            else
            {
                // Any invalid result ends here, whether LoginWithWebCode failed on the HTTP status
                // or while parsing.
                _deepLinkResolvingService.LogicState = LogicState.NotReady;
                throw new Exception("loginWebCode Api failed");
            }
        }

        /// <summary>
        /// Returns an invalid Maybe instead of throwing, both for a non-success status and for any
        /// exception while reading and parsing the body; each case is logged first.
        /// </summary>
        private async Task<Maybe<User>> LoginWithWebCode(string webCode, string password)
        {
            var url = _backendUrlService.WebCodeLogin;

            var parameters = new Dictionary<string, string>
            {
                { "webCode", webCode }, 
			    { "password", password }
		    };


            // The body is the JSON object with "webCode" and "password". The stored access token
            // is passed along and may be null before any login.
            var loginResponse = await _backendService.PostJsonStringAsync(url, JsonConvert.SerializeObject(parameters), _userDataService.AccessToken);
            if (!loginResponse.IsSuccessStatusCode)
            {
                Telravio.Core.Logging.Log.Exception(new BackendException(loginResponse, "failureAtRegistration"));
                return new MaybeBuilder<User>().WithIsValid(false).Build();
            }

            try
            {                               
                var userResponse = await loginResponse.Content.ReadAsStringAsync();

                var user = await _serializationService.ParseJsonStringAsync<User>(userResponse, true);
                _userDataService.CurrentUser = user;

                // Persists the username so that UserDataBackendService.CurrentUsername can still
                // answer when CurrentUser is not set. A null user throws here and is caught below.
                _localValueStoreService.StoreStringValue(Constants.UserDataKey, user.Username);

                return new MaybeBuilder<User>().WithIsValid(true).WithWrappedObject(user).Build();
            }
            catch (Exception exception)
            {
                Telravio.Core.Logging.Log.Exception(new Exception("failure getting User", exception));
                return new MaybeBuilder<User>().WithIsValid(false).Build();
            }
        }

        /// <summary>
        /// Catches only BackendException and WebException; any other exception escapes this async
        /// void method.
        /// </summary>
        async void RegisterDeviceToken()
        {
            try
            {
                await _deviceTokenRegisterService.RegisterDeviceTokenEventually();
            }
            catch (BackendException exception)
            {
                Telravio.Core.Logging.Log.Exception(exception);
            }
            catch (WebException exception)
            {
                Telravio.Core.Logging.Log.Exception(exception);
            }
        }
    }
}
