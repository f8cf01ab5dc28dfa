/*
 * Publishes LifeCycleEvent values through an event that callers can raise. It also reports
 * initialization, foreground state and the last event.
 */
namespace GalneNix.Services
{
    using System;
    using Enums;

    public interface ILifeCycleService
    {
        event EventHandler<LifeCycleEvent> OnLifeCycleEvent;

        void RaiseLifeCycleEvent(object sender, LifeCycleEvent lifeCycleEvent);

        bool IsInitialized();

        bool IsInForeground();

        LifeCycleEvent GetLastLifeCycleEvent();
    }
}
