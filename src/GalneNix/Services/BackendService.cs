/*
 * Sends GET, POST (form or JSON), PUT and DELETE requests to the backend through one cached
 * HttpClient. Each public method follows the same order: check connectivity, get a client for the
 * given bearer token from GetHttpClient, create a 60-second cancellation source, then await the
 * request. Any exception while building the client or sending is logged and turned into a 412
 * response, the same status used for offline, so an offline device and a thrown exception look
 * alike to the caller. The cached client is shared state across all methods, and a call with a
 * different token replaces it for every later call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalneNix.Builder;
using GalneNix.Services.Interfaces;
using Autofac;

namespace GalneNix.Services
{
    /// <summary>
    /// HTTP wrapper. Every call returns a response and never throws. Offline state or any exception
    /// yields 412 PreconditionFailed, so callers must check IsSuccessStatusCode.
    /// </summary>
    public class BackendService : IBackendService
    {
        #region Constants

        /// <summary>
        /// Content type for the bodies of PostJsonStringAsync and PutJsonStringAsync, which are
        /// always encoded as UTF-8.
        /// </summary>
        const string ContentTypeJson = "application/json";

        #endregion

        #region Private members

        private readonly IConfigurationService _configurationService;
		private readonly ICultureService _cultureService;
        private readonly IPackagePlatformService _platformService;
        private readonly IAppConnectivityService _appConnectivityService;
        /// <summary>
        /// The one cached client. GetHttpClient replaces it whenever the requested token differs
        /// from the one it holds, and every request method reaches it only through GetHttpClient.
        /// </summary>
        private HttpClient _httpClientInstance;

        #endregion

        #region Constructor

        public BackendService(IConfigurationService configurationService, IPackagePlatformService platformService, ICultureService cultureService, IAppConnectivityService appAppConnectivityService)
		{
			
			_configurationService = configurationService;
			_platformService = platformService;
            _cultureService = cultureService;
            _appConnectivityService = appAppConnectivityService;
        }

        #endregion

        #region Methods

        public async Task<HttpResponseMessage> GetAsync(Uri url, string authToken = null)
        {
            try
            {
                // Connectivity is checked before the client is built, so an offline call sends
                // nothing and leaves the cached client as it was.
                if (!_appConnectivityService.IsOnline)
                {
                    return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
                }

                var client = GetHttpClient(authToken);                                
                var cancellationTokenSource = CreateCancellationTokenSource();
                // Non-success statuses from the server come back unchanged. Only thrown
                // exceptions, including the 60-second cancellation, are mapped to 412.
                return await client.GetAsync(url, cancellationTokenSource.Token);        
            }
            catch(Exception exception)
            {
                Telravio.Core.Logging.Log.Exception(exception);
                return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
            }
        }

        private static CancellationTokenSource CreateCancellationTokenSource()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // Each request is cancelled after 60 seconds. Cancellation surfaces as an exception
            // and becomes 412.
            cancellationTokenSource.CancelAfter(TimeSpan.FromSeconds(60));
            return cancellationTokenSource;
        }


        public async Task<HttpResponseMessage> PostFormEncodedDictionaryAsync(Uri url, IDictionary<string, string> args, string authToken = null)
        {
            try
            {

                if (!_appConnectivityService.IsOnline)
                {
                    return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
                }

                var client = GetHttpClient(authToken);


                // FormUrlEncodedContent sends the dictionary as application/x-www-form-urlencoded
                // key/value pairs, which is the shape the password-grant login posts.
                var content = new FormUrlEncodedContent(args);

                var cancellationTokenSource = CreateCancellationTokenSource();

                return await client.PostAsync(url, content, cancellationTokenSource.Token);
            }
            catch (Exception exception)
            {
                Telravio.Core.Logging.Log.Exception(exception);
                return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
            }
        }

        /// <summary>
        /// argsAsJson defaults to an empty string, which posts an empty body that is still labelled
        /// as JSON. Callers pass JSON they have already serialized.
        /// </summary>
        public async Task<HttpResponseMessage> PostJsonStringAsync(Uri url, string argsAsJson = "", string authToken = null)
        {
            try
            {
                if (!_appConnectivityService.IsOnline)
                {
                    return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
                }

                var client = GetHttpClient(authToken);                
                HttpContent content = new StringContent(argsAsJson, Encoding.UTF8, ContentTypeJson);

                var cancellationTokenSource = CreateCancellationTokenSource();
         
                return await client.PostAsync(url, content, cancellationTokenSource.Token);
            }
            catch (Exception exception)
            {
                Telravio.Core.Logging.Log.Exception(exception);
                return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
            }
        }

        /// <summary>
        /// Same flow as PostJsonStringAsync, but sent with PUT.
        /// </summary>
        public async Task<HttpResponseMessage> PutJsonStringAsync(Uri url, string argsAsJson = "", string authToken = null)
        {
            try
            {
                if (!_appConnectivityService.IsOnline)
                {
                    return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
                }

                var client = GetHttpClient(authToken);
                HttpContent content = new StringContent(argsAsJson, Encoding.UTF8, ContentTypeJson);
                                
                var cancellationTokenSource = CreateCancellationTokenSource();

                return await client.PutAsync(url, content, cancellationTokenSource.Token);
            }
            catch (Exception exception)
            {
                Telravio.Core.Logging.Log.Exception(exception);
                return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
            }
        }

        /// <summary>
        /// Sends no body, only the URL and the optional bearer token.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteAsync(Uri url, string authToken = null)
        {
            try
            {
                if (!_appConnectivityService.IsOnline)
                {
                    return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
                }

                var client = GetHttpClient(authToken);

                var cancellationTokenSource = CreateCancellationTokenSource();
                return await client.DeleteAsync(url, cancellationTokenSource.Token);
            }
            catch(Exception exception)
            {
                Telravio.Core.Logging.Log.Exception(exception);
                return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
            }
        }

        /// <summary>
        /// Reuses one client while its bearer parameter matches authToken. A null token never
        /// matches because the Authorization header is null, so unauthenticated calls rebuild the
        /// client every time.
        /// </summary>
        private HttpClient GetHttpClient(string authToken = null)
        {
            // Uses plain string equality on the stored bearer parameter. For example, two calls
            // with token "abc" share one client, a call with "xyz" builds a new one, and a later
            // "abc" call builds yet another, because only the latest client is kept.
            if (_httpClientInstance != null
                && _httpClientInstance.DefaultRequestHeaders.Authorization != null
                && _httpClientInstance.DefaultRequestHeaders.Authorization.Parameter == authToken)
            {
                return _httpClientInstance;
            }
            // Locale, brand, app version and the app id and secret are captured when the client is
            // built. Later changes take effect only when the token changes.
            var locale = _cultureService.GetCurrentCultureInfo().Name;

            // Brand, app name and version come from the platform service and are handed to
            // HttpClientBuilder along with the locale.
            var brand = _platformService.GetBrand();
            var appName = _platformService.AppName;
            var appVersion = _platformService.Version;

            // The app id and REST secret from the configuration service go into every client the
            // builder produces.
            var appId = _configurationService.GetBackendlessAppId();
            var restSecret = _configurationService.GetBackendlessRestSecret();

            var httpClientBuilder = new HttpClientBuilder()
                .WithAccessToken(authToken)
                .WithAppBrand(brand)
                .WithAppName(appName)
                .WithAppVersion(appVersion)
                .WithLocale(locale)
                .WithAppId(appId)
                .WithSecret(restSecret);

               // Overwrites the shared field, so the next call with a different token discards
               // this client in turn.
               _httpClientInstance = httpClientBuilder.Build();
           
           return _httpClientInstance;
        }

        #endregion
    }
}
