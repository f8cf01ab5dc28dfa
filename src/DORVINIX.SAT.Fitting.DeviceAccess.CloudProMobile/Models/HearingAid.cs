/*
 * Represents one hearing aid. Init stores the BLE device, gets a programming service from the
 * factory, detects the aid's side over BLE, and then resets and initialises that service on the
 * device. Any exception along the way is logged locally and to analytics with its type, and Init
 * returns false instead of throwing. The BLE service is fixed at construction, while the device
 * and programming service change only through Init.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models
{
    public class HearingAid : IHearingAid
    {
        private readonly ITaltalinProgrammingServiceFactory _taltalinProgrammingServiceFactory;
        private readonly ILogger _logger;

        public HearingAid(ITaltalinProgrammingServiceFactory taltalinProgrammingServiceFactory, ITaltalinBleService taltalinBleService, ILogger logger)
        {
            _taltalinProgrammingServiceFactory = taltalinProgrammingServiceFactory;
            _logger = logger;
            TaltalinBleService = taltalinBleService;
        }

        public bool WasDisconnected { get; set; }
        public Side Side { get; set; }
        public ITaltalinBleService TaltalinBleService { get; }
        public IDevice BleDevice { get; private set; }
        public ITaltalinProgrammingService ProgrammingService { get; private set; }

        /// <summary>
        /// Shuts the service down before initialising it so that earlier programming state is
        /// cleared first; it relies on Init having already set ProgrammingService and BleDevice.
        /// </summary>
        private async Task<bool> InitProgrammingService()
        {
            await ProgrammingService.ShutdownAndCleanup();
            return await ProgrammingService.InitProgrammingService(BleDevice);
        }

        public async Task<bool> Init(IDevice bleDevice, CloudProgrammerOptions options)
        {
            try
            {
                BleDevice = bleDevice;
                ProgrammingService = await _taltalinProgrammingServiceFactory.Create(bleDevice, options);
                // Each Init overwrites Side with the side read from the device, replacing any
                // value assigned through the property.
                Side = await TaltalinBleService.DetectHiSideConfig(BleDevice);
                return await InitProgrammingService();
            }
            catch (System.Exception ex)
            {
                // The exception text goes into Detail, and its type name goes into the properties
                // under LogMessage.ExceptionKey.
                _logger.LogLocalAndAnalytics(new LogMessage("Exception Init", $"{ex.Message}", LogMessageType.Error),
                   new System.Collections.Generic.Dictionary<string, string>
                   {
                       { LogMessage.ExceptionKey, ex.GetType().ToString() }
                   });
                // On failure, BleDevice, and ProgrammingService if the factory succeeded, stay set
                // from this attempt.
                return false;
            }

        }
    }
}
