/*
 * Contract that returns the app's operating system paired with an integer version.
 */
using System;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
    public interface IGetOperatingSystemVersion
    {
        Tuple<AppOperatingSystem, int> GetSytemAndVersion();
    }
}
