/*
 * Lets callers subscribe to communication status changes and warnings and unsubscribe from them.
 * To stop receiving events, the same handler instance must be passed to the matching Unregister
 * method.
 */
using System;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
    public interface IHiCommunicationNotifier
    {
        void RegisterForStatusChanged(EventHandler<HiCommunicationStatus> handler);

        void RegisterForWarningOccurred(EventHandler<HiCommunicationWarning> handler);

        void UnregisterOfStatusChanged(EventHandler<HiCommunicationStatus> handler);

        void UnregisterOfWarningOccurred(EventHandler<HiCommunicationWarning> handler);
    }
}
