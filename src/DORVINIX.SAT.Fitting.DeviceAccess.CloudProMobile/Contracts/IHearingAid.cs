/*
 * Contract for one Bluetooth LE hearing aid: its side, device, BLE and programming services, a
 * disconnect flag, and an asynchronous Init that binds a device with options.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts
{
    public interface IHearingAid
    {
        /// <summary>
        /// Settable, though HearingAid.Init overwrites it with the detected side.
        /// </summary>
        Side Side { get; set; }

        ITaltalinBleService TaltalinBleService { get; }

        IDevice BleDevice { get; }

        ITaltalinProgrammingService ProgrammingService { get; }

        bool WasDisconnected { get; set; }

        Task<bool> Init(IDevice bleDevice, CloudProgrammerOptions options);
    }
}
