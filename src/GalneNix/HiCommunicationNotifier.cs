/*
 * Publishes HiCommunicationStatus values to registered handlers. The busy and idle updates each
 * build a status of type Sending or Idle and raise the private event synchronously on the caller's
 * thread.
 */
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Services;
using System;
using TeleCare.Models;

namespace GalneNix
{
    public class HiCommunicationNotifier : IHiCommunicationNotifier
    {
        private event EventHandler<HiCommunicationStatus> _communicationStatusChanged;

        public void RegisterForStatusChanged(EventHandler<HiCommunicationStatus> handler)
        {
            // Removing the handler first means that registering the same handler twice still
            // leaves one subscription, so it runs once per status change.
            UnregisterOfStatusChanged(handler);
            _communicationStatusChanged += handler;
        }

        public void UnregisterOfStatusChanged(EventHandler<HiCommunicationStatus> handler)
        {
            _communicationStatusChanged -= handler;
        }

        private void OnCommunicationStatusChanged(HiCommunicationStatus statusToNotify)
        {
            // With no subscribers the status is dropped rather than stored, so a handler
            // registered later never sees earlier updates.
            if(_communicationStatusChanged == null)
            {
                return;
            }

            _communicationStatusChanged(this, statusToNotify);
        }

        public void UpdateHiCommunicationNotifierToBusy()
        {
            HiCommunicationStatus statusToNotify = new HiCommunicationStatusBuilder()
                                                    .WithType(HiCommunicationType.Sending)
                                                    .Build();

            OnCommunicationStatusChanged(statusToNotify);
        }

        public void UpdateHiCommunicationNotifierToIdle()
        {
            HiCommunicationStatus statusToNotify = new HiCommunicationStatusBuilder()
                                                    .WithType(HiCommunicationType.Idle)
                                                    .Build();
            OnCommunicationStatusChanged(statusToNotify);
        }
    }
}
