/*
 * Tracks whether the app is online. A timer started in the constructor polls the platform service
 * every 2 seconds, and each poll stores the resulting state and raises StateChanged when the state
 * flips. ForceOfflineMode overrides the platform's answer with disconnected and is mirrored to the
 * platform service. Reading IsOnline also runs a fresh check, so it can raise the event itself.
 */
using System;
using GalneNix.Enums;

namespace GalneNix.Services
{
    public class AppConnectivityService : IAppConnectivityService
    {
        private bool _forceOfflineMode;

        private readonly IPlatformConnectivityService _platformConnectivityService;

        public bool ForceOfflineMode
        {
            get { return _forceOfflineMode; }
            set
            {
                _forceOfflineMode = value;
                // Keeps the platform service's own flag in step with this one.
                _platformConnectivityService.ForceOfflineMode = value;
            }
        }

        public virtual ConnectivityState CurrentConnectivityState { get; set; }

        public event EventHandler<ConnectivityState> StateChanged;

        public virtual bool IsOnline
        {
            get
            {
                OnCheckPlatformConnectivity();
                return Equals(CurrentConnectivityState, ConnectivityState.Connected);
            }
        }

        public AppConnectivityService(IPlatformConnectivityService platformConnectivityService, ITimerService timerService)
        {
            _platformConnectivityService = platformConnectivityService;
            // Runs one check immediately so CurrentConnectivityState is set without waiting for
            // the first timer tick; no listener can be attached yet, so no event is raised.
            OnCheckPlatformConnectivity();

            timerService.StartTimer(TimeSpan.FromMilliseconds(2000), OnTimerIntervalElpased);
        }
        
        private bool OnTimerIntervalElpased()
        {
            OnCheckPlatformConnectivity();
            return true;
        }

        public virtual void OnLostConnection()
        {
            if (HasNoListeners())
            {
                return;
            }

            StateChanged(this, ConnectivityState.NotConnected);
        }
        private bool HasNoListeners()
        {
            return StateChanged == null;
        }

        public virtual void OnGainedConnection()
        {
            if (HasNoListeners())
            {
                return;
            }
            StateChanged(this, ConnectivityState.Connected);
        }

        public void OnCheckPlatformConnectivity()
        {
            var isConnected = _platformConnectivityService.IsConnectedToInternet();

            if (ForceOfflineMode)
            {
                isConnected = false;
            }

            // This must be computed before CurrentConnectivityState is overwritten below. Despite
            // the variable's name, true means the state did not change, which skips raising the
            // event.
            var doesHasNoListeners = !StateDidChange(isConnected);
            
            CurrentConnectivityState = GetConnectivityStateForIsConnected(isConnected);

            if (doesHasNoListeners)
            {
                return;
            }
            if (isConnected)
            {
                OnGainedConnection();
            }
            else
            {
                OnLostConnection();
            }
        }

        public virtual bool StateDidChange(bool isConnected)
        {
            // Compares the new result with the stored state. For example, stored NotConnected with
            // isConnected true returns true, while stored Connected with true returns false.
            if (isConnected && !Equals(ConnectivityState.Connected, CurrentConnectivityState))
            {
                return true;
            }
            if (!isConnected && !Equals(ConnectivityState.NotConnected, CurrentConnectivityState))
            {
                return true;
            }
            return false;
        }

        private ConnectivityState GetConnectivityStateForIsConnected(bool isConnected)
        {
            return isConnected ? ConnectivityState.Connected : ConnectivityState.NotConnected;
        }
    }
}
