/*
 * Passes every call straight through to one SignalR HubConnection, so code can use the connection
 * through IHubConnectionWrapper and its factory. The wrapper keeps no state and makes no checks of
 * its own. Start, stop, proxy creation, headers, event subscription and the deadlock timeout all
 * act on the wrapped connection.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using IHubConnectionWrapper = DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts.IHubConnectionWrapper;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
    /// <summary>A wrapper for HubConnection</summary>
    public class HubConnectionWrapper : IHubConnectionWrapper
    {
        /// <summary>
        /// Set once in the constructor, and every member uses this same connection, so a wrapper
        /// never switches to another connection.
        /// </summary>
        private readonly HubConnection _hubConnection;

        /// <summary>Default constructor for the HubConnectionWrapper.</summary>
        /// <param name="hubConnection">The HubConnection to wrap.</param>
        public HubConnectionWrapper(HubConnection hubConnection)
        {
            _hubConnection = hubConnection;
        }

        #region WrapperMethods
        /// <inheritdoc cref="HubConnection.Stop()"/>
        public void Stop()
        {
            _hubConnection.Stop();
        }
        /// <inheritdoc cref="HubConnection.CreateHubProxy(string)"/>
        public IHubProxy CreateHubProxy(string hubName)
        {
            return _hubConnection.CreateHubProxy(hubName);
        }
        /// <inheritdoc cref="HubConnection.Headers.Add(string, string)"/>
        public void AddHeader(string key, string value)
        {
            // Headers belong to the connection and are sent when it starts, so add them before
            // Start. Headers is a dictionary, and adding a key that is already present throws.
            _hubConnection.Headers.Add(key, value);
        }
        /// <inheritdoc cref="HubConnection.Start()"/>
        public async Task Start()
        {
            await _hubConnection.Start();
        }

        /// <inheritdoc cref="HubConnection.StateChanged"/>
        public void SubscribeToStateChanged(Action<StateChange> handler)
        {
            _hubConnection.StateChanged += handler;
        }
        /// <inheritdoc cref="HubConnection.StateChanged"/>
        public void UnsubscribeFromStateChanged(Action<StateChange> handler)
        {
            // Removes only the same delegate instance that was subscribed. A different lambda with
            // the same body leaves the original handler attached, and the same holds for the error
            // handlers.
            _hubConnection.StateChanged -= handler;
        }
        /// <inheritdoc cref="HubConnection.Error"/>
        public void SubscribeToError(Action<Exception> handler)
        {
            _hubConnection.Error += handler;
        }
        /// <inheritdoc cref="HubConnection.Error"/>
        public void UnsubscribeFromError(Action<Exception> handler)
        {
            _hubConnection.Error -= handler;
        }
        /// <inheritdoc cref="HubConnection.DeadlockErrorTimeout"/>
        public TimeSpan HubConnectionDeadlockErrorTimeout
        {
            get
            {
                return _hubConnection.DeadlockErrorTimeout;
            }
            set
            {
                _hubConnection.DeadlockErrorTimeout = value;
            }
        }
        #endregion
    }
}
