/*
 * Wraps the backend's interactions endpoint. It fetches the interaction list and posts chat and
 * call interactions. It also marks interactions as read with a PUT whose JSON body carries the
 * interaction's URI. Reads and call posts go through the model backend service, which checks
 * connectivity and retries once after a 401. Chat posts and mark-as-read requests go straight to
 * the backend service and end the activity indicator in a finally block. Marking one interaction
 * swallows backend failures. Marking many logs each failure, keeps going, and then broadcasts an
 * app-data update request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using GalneNix.Exceptions;
using GalneNix.Messages;
using GalneNix.Models;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class InteractionBackendService : IInteractionsBackendService
    {
        /// <summary>
        /// Property name of the mark-as-read body, so the PUT sends an object with a single
        /// "interaction" field holding the URI.
        /// </summary>
        private const string InteractionJsonKey = "interaction";

        private readonly IBackendUrlService _backendUrlService;
        private readonly IModelBackendService _modelBackendService;
        private readonly ISerializationService _serializationService;
        private readonly IActivityIndicationService _activityIndicationService;
        private readonly IUserDataBackendService _userDataService;
        private readonly IBackendService _backendService;

        public InteractionBackendService(IBackendUrlService urlService, IModelBackendService modelService, ISerializationService serializationService, IActivityIndicationService activityIndicationService, IUserDataBackendService userDataService, IBackendService backendService)
        {
            _backendUrlService = urlService;
            _modelBackendService = modelService;
            _serializationService = serializationService;
            _activityIndicationService = activityIndicationService;
            _userDataService = userDataService;
            _backendService = backendService;
        }

        public async Task<Interactions> GetInteractions()
        {
            var interactionUri = _backendUrlService.Interactions;
            // With isRetry false, a 401 can trigger one relogin and a retry; offline, non-success
            // or any caught exception comes back as null.
            var interactions = await _modelBackendService.GetModelObject<Interactions>(interactionUri, false);

            if (interactions == null)
            {
                Log.Error("Got no interactions");
            }

            // A null result becomes an empty Interactions, so callers of this method never get
            // null.
            return interactions ?? new Interactions();
        }

        public async Task PostChatInteractionMessage(string message)
        {
            var interactionUri = _backendUrlService.Interactions;
            var messagePostObject = new ChatPostInteraction {Text = message};
            // Serialization runs before the indicator starts, so a serialization exception cannot
            // leave the indicator running.
            var messageJson = _serializationService.SerializeJsonStringAsync(messagePostObject);
            _activityIndicationService.StartActivityIndicator();
            try
            {
            // This bypasses the model backend service, so there is no connectivity check and no
            // relogin on a 401.
            var response = await _backendService.PostJsonStringAsync(interactionUri, messageJson, _userDataService.AccessToken);

            // A failed chat post is logged and thrown, so the caller learns the message was not
            // sent.
            if (!response.IsSuccessStatusCode)
            {
                var backendException = new BackendException(response);
                Log.Exception(backendException);
                throw backendException;
            }
            }
            finally
            {
                _activityIndicationService.EndActivityIndicator();
            }
        }

        public async Task MarkInteractionAsRead(string interactionUri)
        {
            try
            {
                // Only BackendException is caught here; other exceptions thrown by the PUT still
                // reach the caller.
                await SendMarkInteractionAsRead(interactionUri);
            }
            catch (BackendException backendException)
            {
                Log.Exception(backendException);
            }
        }

        public async Task MarkAllInteractionsAsReadAndUpdateBadges(IEnumerable<string> interactionUris)
        {
            if (interactionUris == null)
                return;

            // Materialized once, so the emptiness check and the loop do not enumerate the source
            // twice.
            var interactionUriList = interactionUris.ToList();
            if (!interactionUriList.Any())
                return;

            // Requests run one after another, and each one starts and ends the activity indicator
            // on its own.
            foreach (var interactionUri in interactionUriList)
            {
                try
                {
                    await SendMarkInteractionAsRead(interactionUri);
                }
                catch (Exception e)
                {
                    // Every exception is logged and skipped, so one failing URI does not stop the
                    // remaining ones.
                    Log.Exception(e);
                }
            }

            // Sent once after the loop, even when every request failed, with a null message
            // payload; the early returns above skip it.
            MessagingCenter.Send<object, AppDataUpdateRequestMessage>(this, typeof(AppDataUpdateRequestMessage).Name, null);
        }

        public async Task PostCallInteraction()
        {
            // An empty call interaction is posted; a non-success response is logged inside
            // PostModel and not thrown here.
            await _modelBackendService.PostModel(_backendUrlService.Interactions, new CallPostInteraction(), false);
        }

        private async Task SendMarkInteractionAsRead(string interactionUri)
        {
            // A null or empty URI is logged and skipped without an exception, which lets the bulk
            // loop continue.
            if (string.IsNullOrEmpty(interactionUri))
            {
                Log.Error("Interaction-Uri is null or empty");
                return;
            }

            var markInteractionAsReadUri = _backendUrlService.ReadInteraction;

            var dict = new Dictionary<string, string>
            {
                {InteractionJsonKey, interactionUri}
            };
            // For example, "interactions/7" becomes {"interaction":"interactions/7"}, with no
            // indentation.
            var body = Newtonsoft.Json.JsonConvert.SerializeObject(dict, Newtonsoft.Json.Formatting.None);
            _activityIndicationService.StartActivityIndicator();
            try
            {
            var response = await _backendService.PutJsonStringAsync(markInteractionAsReadUri, body, _userDataService.AccessToken);

            if (!response.IsSuccessStatusCode)
            {
                var backendException = new BackendException(response);
                Log.Exception(backendException);
                throw backendException;
            }
            }
            finally
            {
                // The activity indicator is ended even if the PUT throws.
                _activityIndicationService.EndActivityIndicator();
            }
        }
    }
}
