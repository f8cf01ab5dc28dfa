/*
 * Keeps a Running or Stopped state for an activity overlay and raises IndicatorStatusChanged
 * whenever it is set. Showing and dismissing only change that state, while starting and ending the
 * indicator itself is left to derived classes.
 */
using System;
using Telravio.Core.Logging;
using GalneNix.Resources;

namespace GalneNix.Services
{
    public abstract class AbstractActivityIndicationService : IActivityIndicationService
    {
        public abstract void StartActivityIndicator ();
        public abstract void EndActivityIndicator ();

        public event EventHandler<ActivityIndicationStateArgs> IndicatorStatusChanged;

        public ActivityIndicationState State
        {
            get { return _state; }
            // Every assignment fires the event, even when the value does not change, so two show
            // calls notify subscribers twice.
            private set
            {   
                _state = value;
                if (IndicatorStatusChanged != null)
                {
                    IndicatorStatusChanged(this, new ActivityIndicationStateArgs(_state));
                }
            }
        }

        private ActivityIndicationState _state = ActivityIndicationState.Stopped;

        public AbstractActivityIndicationService ()
        {
        }

        public void ShowActivityIndicationOverlay ()
        {
            State = ActivityIndicationState.Running;
        }

        public void DismissActivityIndicationOverlay ()
        {
            State = ActivityIndicationState.Stopped;
        }
    }
}
