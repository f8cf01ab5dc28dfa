/*
 * Factory contract that asynchronously builds a programming service for a given BLE hearing-aid
 * device and the programmer options.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
    public interface ITaltalinProgrammingServiceFactory
    {
        Task<ITaltalinProgrammingService> Create(IDevice hearingAid, CloudProgrammerOptions options);
    }
}
