/*
 * GATT7 variant of the programming service. It sets a 155-byte BLE package size, binds the four
 * GATT7 characteristics and tunes the connection with a single control command.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{
    public class TaltalinProgrammingServiceGatt7 : TaltalinProgrammingService
    {
        public TaltalinProgrammingServiceGatt7(ILogger logger, IBluetoothLE bluetoothLe, CloudProgrammerOptions options) : base(logger, bluetoothLe, options)
        {
            BlePackageSize = 155;
        }
		
        #region BBG_PostGATT7
        public static Guid DataTransmitCharacteristicsUuid = Guid.Parse("c8f7a8e4-21b2-45b8-87f8-bd49a13eff49");
        /// <summary>
        /// The factory looks up this UUID to choose this class, so changing the value changes which
        /// devices get GATT7 handling.
        /// </summary>
        public static Guid DataResponseCharacteristicsUuid = Guid.Parse("c8f7a68a-21b2-45b8-87f8-bd49a13eff49");
        public static Guid ControlTransmitCharacteristicsUuid = Guid.Parse("c8f79c9a-21b2-45b8-87f8-bd49a13eff49");
        public static Guid ControlsResponseCharacteristUuid = Guid.Parse("c8f73dc3-21b2-45b8-87f8-bd49a13eff49");


        protected override async Task<bool> SendRecommendedConnectionPerformanceSettings()
        {
            // One ConnectionPriority command with a one-byte payload replaces the delayed
            // multi-step setting sequence used for GATT6, and its success is the method's result.
            var result = await SendControlCommand(ControlCommand.ConnectionPriority, new byte[] { 0x00 });
            return result;
        }

        /// <summary>
        /// All four characteristics are read from ProgrammingSvc in turn, so it must be set before
        /// this runs.
        /// </summary>
        protected override async Task InitCharacteristics()
        {
            DataResponse = await ProgrammingSvc.GetCharacteristicAsync(DataResponseCharacteristicsUuid);
            DataTransmit = await ProgrammingSvc.GetCharacteristicAsync(DataTransmitCharacteristicsUuid);
            ControlTransmit = await ProgrammingSvc.GetCharacteristicAsync(ControlTransmitCharacteristicsUuid);
            ControlResponse = await ProgrammingSvc.GetCharacteristicAsync(ControlsResponseCharacteristUuid);
        }

        #endregion
    }
}
