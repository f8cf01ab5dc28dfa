/*
 * Carries the settings for JoinConferenceAsync; unlike VoipConfiguration, it holds ICE servers as
 * an array and has no caller name.
 */
using System;
using Telecare.VideoCall.BusinessLayer;

namespace Telecare.VideoCall
{
    public class ConferenceArgs
    {
        public String WebsyncUrl { get; set; }
        public String SessionId { get; set; }
        public IcelinkTurnServer[] IceServers { get; set; }
        public string DomainName { get; set; }
        public string DomainKey { get; set; }
        public bool IsVideoCall { get; set; }
    }
}
