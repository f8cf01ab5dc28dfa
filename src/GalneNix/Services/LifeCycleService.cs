/*
 * Remembers the most recent life-cycle event and forwards each one to subscribers of
 * OnLifeCycleEvent. IsInitialized and IsInForeground are derived from that last event alone; until
 * the first event arrives, the field holds the enum's default value.
 */
using System;
using GalneNix.Enums;

namespace GalneNix.Services
{
    public class LifeCycleService : ILifeCycleService
    {
        LifeCycleEvent _lastlyReceivedLifeCycle;

        public event EventHandler<LifeCycleEvent> OnLifeCycleEvent;

        public bool IsInitialized()
        {
            return _lastlyReceivedLifeCycle.Equals(LifeCycleEvent.Initialized) || _lastlyReceivedLifeCycle.Equals(LifeCycleEvent.Resume) || _lastlyReceivedLifeCycle.Equals(LifeCycleEvent.Sleep);
        }

        public bool IsInForeground()
        {
            return _lastlyReceivedLifeCycle.Equals(LifeCycleEvent.Initialized) || _lastlyReceivedLifeCycle.Equals(LifeCycleEvent.Start) || _lastlyReceivedLifeCycle.Equals(LifeCycleEvent.Resume);
        }

        public void RaiseLifeCycleEvent(object sender, LifeCycleEvent lifeCycleEvent)
        {
            // The event is stored before the subscribers run, so handlers that query
            // IsInForeground or GetLastLifeCycleEvent already see the new state.
            _lastlyReceivedLifeCycle = lifeCycleEvent;
            if (OnLifeCycleEvent != null)
                OnLifeCycleEvent(sender, lifeCycleEvent);
        }

        public LifeCycleEvent GetLastLifeCycleEvent()
        {
            return _lastlyReceivedLifeCycle;
        }
    }
}
