/*
 * JSON model of a call push payload: session id, sync URL, call type, domain data, caller name and
 * image, ICE servers and origin.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Telecare.VideoCall.BusinessLayer;
using GalneNix.Enums;

namespace GalneNix.Models.Push
{
    public class VoIP
    {
        [JsonProperty("sessionId")]
        public string SessionId { get; set; }

        [JsonProperty("websyncUrl")]
        public string WebsyncUrl { get; set; }

        [JsonProperty("callType")]
        public VoipCallType CallType { get; set; }

        [JsonProperty("domainKey")]
        public string DomainKey { get; set; }

        [JsonProperty("domainName")]
        public string DomainName { get; set; }

        /// <summary>
        /// JSON "callerName" fills FirstName, while the last name comes from the lowercase key
        /// "lastname".
        /// </summary>
        [JsonProperty("callerName")]
        public string FirstName { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        [JsonProperty("callerImageUrl")]
        public string ImageUrl { get; set; }

        [JsonProperty("iceServers")]
        public List<IcelinkTurnServer> IceServers { get; set; }

        [JsonProperty("origin")]
        public VoipCallOrigin Origin { get; set; }

        /// <summary>
        /// True only when CallType equals VoipCallType.VIDEO; any other value counts as not a video
        /// call.
        /// </summary>
        public bool IsVideoCall() => CallType == VoipCallType.VIDEO;
    }
}
