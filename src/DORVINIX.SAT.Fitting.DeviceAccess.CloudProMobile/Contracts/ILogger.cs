/*
 * Logging contract with a local-only method and a method that also sends to analytics with
 * optional string properties.
 */
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
    public interface ILogger
    {
        void Log(LogMessage message);

        /// <summary>
        /// When methodName is omitted, it is filled in automatically with the calling member's
        /// name.
        /// </summary>
        void LogLocalAndAnalytics(LogMessage message, Dictionary<string, string> properties = null, [CallerMemberName] string methodName = "");
    }
}
