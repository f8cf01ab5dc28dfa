/*
 * Lets callers subscribe and unsubscribe handlers for HiCommunicationStatus changes, and switch
 * the notifier between busy and idle.
 */
namespace GalneNix.Services
{
    using System;
    using TeleCare.Models;

    public interface IHiCommunicationNotifier
    {
        void RegisterForStatusChanged(EventHandler<HiCommunicationStatus> handler);

        void UnregisterOfStatusChanged(EventHandler<HiCommunicationStatus> handler);

        void UpdateHiCommunicationNotifierToBusy();

        void UpdateHiCommunicationNotifierToIdle();
    }
}
