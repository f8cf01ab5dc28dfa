/*
 * Builds IHubConnectionWrapper instances. Each call creates a new SignalR HubConnection for the
 * given URL and wraps it, so callers never construct HubConnection themselves.
 */
using Microsoft.AspNet.SignalR.Client;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Factories
{
    /// <summary>Creates HubConnectionWrapper classes.</summary>
    public class HubConnectionWrapperFactory : IHubConnectionWrapperFactory
    {
        /// <inheritdoc/>
        public IHubConnectionWrapper CreateHubConnectionWrapper(string url)
        {
            return new HubConnectionWrapper(new HubConnection(url));
        }
    }
}
