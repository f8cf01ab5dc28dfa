using System;
using System.Threading.Tasks;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{
    /// <summary>
    /// The hub set-up of the cloud connection: the proxy for the hub named in the push, the channel token as a
    /// header, the timeouts of the options, then the start.
    /// </summary>
    public partial class CloudConnectionService
    {
        public const string ChannelTokenHeader = "ChannelToken";

        private async Task InitHub(string hubName)
        {
            // The proxy exists before the start, as the Connected state handler subscribes on it.
            _hubProxy = _hubWrapper.CreateHubProxy(hubName);
            _hubWrapper.AddHeader(ChannelTokenHeader, _pushContent.ChannelToken);
            _hubWrapper.HubConnectionDeadlockErrorTimeout = TimeSpan.FromMilliseconds(_options.HubConnectionDeadlockErrorTimeout);

            var start = _hubWrapper.Start();
            if (await Task.WhenAny(start, Task.Delay(_options.SignalRHubConnectionTimeout)) != start)
            {
                throw new TimeoutException($"The hub did not start within {_options.SignalRHubConnectionTimeout} ms");
            }
            await start;
        }

        private void OnHubError(Exception exception)
        {
            _logger.LogLocalAndAnalytics(new LogMessage("Hub error", exception.Message, LogMessageType.Error),
                new System.Collections.Generic.Dictionary<string, string> { { LogMessage.ExceptionKey, exception.GetType().ToString() } }, nameof(OnHubError));
        }
    }
}
