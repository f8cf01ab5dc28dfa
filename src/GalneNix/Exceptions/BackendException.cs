/*
 * Exception that carries the HTTP response of a failed backend call, so code that catches it can
 * read the response body as raw text or as a parsed error message with one content field. Both
 * readers fall back to an empty string when there is no response or no content. The parsed variant
 * resolves ISerializationService from the application container on each call.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using GalneNix.Services;
using Autofac;
using Telravio.Core.Locator;

namespace GalneNix.Exceptions
{
    public class BackendException : Exception
    {
        /// <summary>
        /// The response may be null. Both readers check for that before touching Content.
        /// </summary>
        private HttpResponseMessage _responseMessage;

        public BackendException(HttpResponseMessage responseMessage)
            : this(responseMessage, string.Empty)
        {
        }
        
        public BackendException(HttpResponseMessage responseMessage, string message)
            : base(message)
        {
            _responseMessage = responseMessage;
        }

        public BackendException(HttpResponseMessage responseMessage, string message, Exception baseException)
            : base(message, baseException)
        {
            _responseMessage = responseMessage;
        }

        public HttpResponseMessage HttpResponseMessage => _responseMessage;

        /// <summary>
        /// Returns the body as text, or an empty string when the response or its content is null.
        /// </summary>
        public async Task<string> GetHttpResponseContent()
        {
            var httpResponseMessageContent = "";

            if (HttpResponseMessage != null && HttpResponseMessage.Content != null)
            {
                httpResponseMessageContent = await HttpResponseMessage.Content.ReadAsStringAsync();
            }
            return httpResponseMessageContent;
        }

        public async Task<BackendErrorMessage> GetHttpResponseContentMessage()
        {
            var httpResponseMessageContent = "";

            ISerializationService serializationService;
            using (var scope = AppContainer.Container.BeginLifetimeScope())
            {
                serializationService = scope.Resolve<ISerializationService>();
            }

            if (HttpResponseMessage != null && HttpResponseMessage.Content != null)
            {
                httpResponseMessageContent = await HttpResponseMessage.Content.ReadAsStringAsync();
            }

            // The body text, which is empty when there is none, is deserialised into
            // BackendErrorMessage.
            var errorMessage = await serializationService.ParseJsonStringAsync<BackendErrorMessage>(httpResponseMessageContent);
            return errorMessage;

        }
    }

    /// <summary>
    /// OptIn means only members marked JsonProperty are read, so a body such as
    /// {"content":"x","code":1} sets Content to "x" and ignores code.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public  class BackendErrorMessage
    {
        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
