/*
 * Generic gateway between model objects and the backend's HTTP API. Each public request first
 * checks connectivity and either shows or clears a persistent offline notification. It then sends
 * JSON through the backend service with the user's access token while the activity indicator runs.
 * On a 401, a request relogs in once through a lazily resolved user service and repeats itself
 * with isRetry set, so there is at most one retry. Failures are logged rather than thrown: GET
 * returns default, POST and PUT return normally, and PostWithResponse hands back the response.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using GalneNix.Models;
using Telravio.Core.Logging;
using Newtonsoft.Json;
using GalneNix.Exceptions;
using GalneNix.Enums;
using GalneNix.Messages;
using GalneNix.Resources;
using Telravio.Core.Patterns;
using Xamarin.Forms;
using Telravio.Core.MVVM;
using Telravio.Core.Patterns.Builder;

namespace GalneNix.Services
{
    public class ModelBackendService : IModelBackendService
    {
        private readonly IBackendService _backendService;
        private readonly ISerializationService _serializationService;
        private readonly IUserDataBackendService _userDataService;
        private readonly IActivityIndicationService _acitivityIndicationService;
        private readonly IPlatformConnectivityService _platformConnectivityService;
        private readonly IInAppNotificationService _notificationService;
        private readonly ILocalizationService _localizationService;

        /// <summary>
        /// Resolved from the container on the first relogin and cached for later ones.
        /// </summary>
        IUserService _userService;

        public ModelBackendService(IUserDataBackendService userDataService, IBackendService backendService, ISerializationService serializationService, IActivityIndicationService activityIndicationService, IPlatformConnectivityService platformConnectivityService, IInAppNotificationService notificationService, ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            _notificationService = notificationService;
            _platformConnectivityService = platformConnectivityService;
            _backendService = backendService;
            _serializationService = serializationService;
            _userDataService = userDataService;
            _acitivityIndicationService = activityIndicationService;
        }

        public async Task<T> GetModelObject<T>(Uri uri, bool isRetry=false)
        {
            // When offline, no request is made and default(T) comes back, which is null for
            // reference types.
            if (!HandleConnectionCheck())
            {
                return default(T);
            }

            try
            {
                // The inner finally ends the indicator before the response is checked, so parsing
                // time is not covered by the indicator.
                _acitivityIndicationService.StartActivityIndicator();

                Log.Warning($"[B]Retrieving: {uri}");

                var requestWatch = new System.Diagnostics.Stopwatch();
                requestWatch.Start();

                // If this call throws, the finally block still ends the indicator before the
                // catch block runs.
                HttpResponseMessage response;
                try
                {
                    response = await _backendService.GetAsync(uri, _userDataService.AccessToken);

                    Log.Message(response.ToString());
                    Log.Message(response.RequestMessage.ToString());

                    requestWatch.Stop();
                    Log.Warning($"[B]Retrieving duration: {requestWatch.ElapsedMilliseconds}");
                }
                finally
                {
                    _acitivityIndicationService.EndActivityIndicator();
                }

                // Exceptions from reading or parsing the content fall to the outer catch, which
                // returns default(T).
                if (response.IsSuccessStatusCode)
                {
                    var readFromRequestWatch = new System.Diagnostics.Stopwatch();
                    readFromRequestWatch.Start();
                    string content = await response.Content.ReadAsStringAsync();
                    readFromRequestWatch.Stop();
                    Log.Warning($"[B]Reading duration: {readFromRequestWatch.ElapsedMilliseconds}");
                    

                    Log.Message(content);

                    var parseJsonWatch = new System.Diagnostics.Stopwatch();
                    parseJsonWatch.Start();
                    var objectFromContent = await _serializationService.ParseJsonStringAsync<T>(content, true);
                    parseJsonWatch.Stop();
                    Log.Warning($"[B]Parsing duration: {parseJsonWatch.ElapsedMilliseconds}");

                    return objectFromContent;
                }

                // The failure is logged but not thrown; the method still ends with default(T).
                Log.Exception(new BackendException(response, "failure getting " + typeof(T).Name));

                if (Equals(response.StatusCode, HttpStatusCode.Unauthorized))
                {
                    if (!isRetry)
                    {
                        if (await HandleRelogin())
                        {
                            // The retry passes isRetry true, so a second 401 returns default(T)
                            // without another login. Example: 401, relogin succeeds, retry gets
                            // 200, and the parsed object is returned.
                            return await GetModelObject<T>(uri, true);
                        }

                    }
                }

                return default(T);
               
            }
            catch (Exception e)
            {
                Log.Exception(e);
                return default(T);
            }
        }

        /// <summary>
        /// Returns the login result's Success flag. Exceptions from LoginAsync are caught in
        /// GetModelObject but propagate out of the POST and PUT methods, which have no surrounding
        /// catch.
        /// </summary>
        async Task<bool> HandleRelogin()
        {
            if (_userService == null)
            {
                _userService = AppContainer.Container.Resolve<IUserService>();
            }

            var result = await _userService.LoginAsync();
            Log.Message("Relogin successful: " + result.Success.ToString());
            return result.Success;
        }

        public async Task<T> GetModelObject<T> (string uri)
        {
            // new Uri throws for a relative or malformed string, and this happens outside
            // GetModelObject's try, so the caller sees the exception.
            var requestUri = new Uri(uri);
            return await GetModelObject<T>(requestUri);
        }

        public async Task PostModel<T> (string uri, T model)
        {
            // The string is converted with new Uri and can throw for a relative or malformed
            // value; PostModel then strips any "{?...}" suffix from it.
            await PostModel(new Uri(uri), model);
        }

        public async Task<HttpResponseMessage> PostWithResponse<T>(Uri uri, T model, bool isRetry = false)
        {
            if (!HandleConnectionCheck())
            {
                // A synthetic 412 response lets callers see a non-success status when offline
                // without a request being sent.
                return new HttpResponseMessage(HttpStatusCode.PreconditionFailed);
            }
            _acitivityIndicationService.StartActivityIndicator();

            var body = CreateBody(model);

            HttpResponseMessage response = await _backendService.PostJsonStringAsync(uri, body, _userDataService.AccessToken);

            _acitivityIndicationService.EndActivityIndicator();

            if (!response.IsSuccessStatusCode)
            {
                var backendException = new BackendException(response);
                Log.Exception(backendException);

                if (Equals(response.StatusCode, HttpStatusCode.Unauthorized))
                {
                    if (!isRetry)
                    {
                        if (await HandleRelogin())
                        {
                            // The retry's response replaces the first one, so the caller sees the
                            // status of the second attempt. Unlike PostModel and PutModel, this
                            // method does not filter the URI.
                            response = await PostWithResponse(uri, model, true);
                        }

                    }
                }
            }

            return response;
        }

        public async Task PostModel<T> (Uri uri, T model, bool isRetry=false)
        {
            if (!HandleConnectionCheck())
            {
                return;
            }

            // Strips a trailing "{?...}" template suffix before sending; the original, unfiltered
            // URI is what gets passed to the retry.
            var filteredUri = GetFilteredUri<T>(uri);

            // The body is built before the indicator starts, so a serialization exception never
            // leaves the indicator on.
            var body = CreateBody(model);

            _acitivityIndicationService.StartActivityIndicator();

            HttpResponseMessage response;
            try
            {
                Log.Message($"Posting json:D {body}");

                response = await _backendService.PostJsonStringAsync(filteredUri, body, _userDataService.AccessToken);
            }
            finally
            {
                _acitivityIndicationService.EndActivityIndicator();
            }

            Log.Message($"Got response: {response.ToString()}");

            if (!response.IsSuccessStatusCode)
            {
                var backendException = new BackendException(response);
                Log.Exception(backendException);

                if (Equals(response.StatusCode, HttpStatusCode.Unauthorized))
                {
                    if (!isRetry)
                    {
                        if (await HandleRelogin())
                        {
                            // The retry is awaited here, but its outcome is not reported to the
                            // caller.
                            await PostModel(uri, model, true);
                        }
                    }
                }
            }
        }

        private Uri GetFilteredUri<T>(Uri uri)
        {
            return new Uri(FilterProjectionSuffixOutOfUri(uri.ToString()));
        }

        string CreateBody<T>(T model)
        {
            return _serializationService.SerializeJsonStringAsync(model);
        }

        /// <summary>
        /// The string overload converts with new Uri, which throws for relative or malformed input,
        /// and uses isRetry false.
        /// </summary>
        public async Task PutModel<T> (string uri, T model)
        {
            await PutModel(new Uri(uri), model);
        }

        public async Task PutModel<T> (Uri uri, T model, bool isRetry=false)
        {
            if (!HandleConnectionCheck())
            {
                return;
            }

            var body = CreateBody(model);

            _acitivityIndicationService.StartActivityIndicator();

            // Filtered the same way as in PostModel; the retry again receives the unfiltered URI.
            var filteredUri = GetFilteredUri<T>(uri);

            var response = await _backendService.PutJsonStringAsync(filteredUri, body, _userDataService.AccessToken);

            if (!response.IsSuccessStatusCode)
            {
                var backendException = new BackendException(response);
                Log.Exception(backendException);

                if (Equals(response.StatusCode, HttpStatusCode.Unauthorized))
                {
                    if (!isRetry)
                    {
                        if (await HandleRelogin())
                        {
                            // The nested call starts and ends its own indicator while this call's
                            // indicator is still active.
                            await PutModel(uri, model, true);
                        }
                    }
                }
            }

            // The indicator ends only after the whole exchange, including any relogin and retry,
            // has finished.
            _acitivityIndicationService.EndActivityIndicator();
        }

        /// <summary>
        /// Clears the offline notification on every connected check, so a banner shown by an
        /// earlier offline request disappears at the next successful check.
        /// </summary>
        bool HandleConnectionCheck()
        {
            var isConnected = _platformConnectivityService.IsConnectedToInternet();

            if (isConnected)
            {
                _notificationService.ClearPersistentNotification(PersistentNotification.Offline);
                return true;
            }

            string text = AppResources.PersistentNotificationTextOffline;

            _notificationService.ShowPersistentNotification(text, PersistentNotification.Offline);

            return false;
        }

        public static string FilterProjectionSuffixOutOfUri (string uriToBeFiltered)
        {
            // The greedy group 1 takes everything before the last "{?" that is followed by a
            // closing brace. For example, "base/items{?projection}" yields "base/items".
            var groups =System.Text.RegularExpressions.Regex.Match(uriToBeFiltered, @"(.+)\{\?.+\}").Groups;
            // A failed match has only group 0, so the input is returned unchanged.
            return groups.Count > 1 ? groups[1].Value : uriToBeFiltered;
        }
    }
}
