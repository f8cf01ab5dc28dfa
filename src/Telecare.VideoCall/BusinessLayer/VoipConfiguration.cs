/*
 * Groups call settings: session, caller, WebSync URL, ICE servers, domain name and key, and a
 * video flag; IceServers stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Telecare.VideoCall.BusinessLayer
{
    public class VoipConfiguration
    {
        public string SessionId { get; set; }
        public string CallerName { get; set; }
        public string WebsyncUrl { get; set; }
        public List<IcelinkTurnServer> IceServers { get; set; }

        public string DomainKey { get; set; }

        public string DomainName { get; set; }

        public Boolean IsVideoCall { get; set; }
    }
}
