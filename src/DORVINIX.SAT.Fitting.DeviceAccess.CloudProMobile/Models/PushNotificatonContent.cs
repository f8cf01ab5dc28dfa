/*
 * Carries connection data from a push notification. IsValid accepts it only when the token, hub
 * name and endpoint are all non-blank; the two Guids are never checked.
 */
using System;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
    public class PushNotificatonContent
    {
        public Guid HcpConnexxId { get; set; }
        public Guid PatientAppId { get; set; }
        public string ChannelToken { get; set; }
        public string SignalrEndpoint { get; set; }
        public string SignalrHubName { get; set; }

        public bool IsValid()
        {
            return !String.IsNullOrWhiteSpace(ChannelToken) && 
                !String.IsNullOrWhiteSpace(SignalrHubName) &&
                !String.IsNullOrWhiteSpace(SignalrEndpoint);
        }
    }
}
