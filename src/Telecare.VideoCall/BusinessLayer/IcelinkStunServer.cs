/*
 * Holds one STUN server URL; the constructor chains to this() so the struct's auto-property can be
 * assigned.
 */
using System;

namespace Telecare.VideoCall.BusinessLayer
{
    public struct IcelinkStunServer
    {
        public String Url { get; private set; }
        public IcelinkStunServer(String url)
            : this()
        {
            Url = url;
        }
    }
}
