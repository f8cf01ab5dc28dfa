// Stand-in for the internal state classes of the video SDK's WebSync extension that FM.IceLink.WebSync4
// uses but does not hold: State (one joined conference) and
// PendingRenegotiationProperties. Compiled with FM.IceLink.WebSync4, not into the IceLink stand-in: State holds its own
// internal ConnectionCollection.
using FM.WebSync;

namespace FM.IceLink.WebSync4
{
    internal class State
    {
        public ConnectionCollection Connections { get; set; }

        public bool UnlinkExistingOnUserJoin { get; set; }

        public bool UnlinkOnUserLeave { get; set; }

        public bool UnlinkAllOnLeaveSuccess { get; set; }
    }

    internal class PendingRenegotiationProperties
    {
        public PendingRenegotiationProperties(Promise<SessionDescription> pendingPromise, Client client, string channel)
        {
            PendingPromise = pendingPromise;
            Client = client;
            Channel = channel;
        }

        public Promise<SessionDescription> PendingPromise { get; private set; }

        public Client Client { get; private set; }

        public string Channel { get; private set; }
    }
}
