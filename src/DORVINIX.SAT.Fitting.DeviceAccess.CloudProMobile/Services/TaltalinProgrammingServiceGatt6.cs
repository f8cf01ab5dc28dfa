using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{
    /// <summary>
    /// CloudPro Programmer service
    /// This service contains all Bluetooth LE communication with the hearing aid
    /// Belongs to the SIC Reference Specification V0.31.pdf
    /// </summary>
    public class TaltalinProgrammingServiceGatt6 : TaltalinProgrammingService
    {
        public TaltalinProgrammingServiceGatt6(ILogger logger, IBluetoothLE bluetoothLe, CloudProgrammerOptions options) : base(logger, bluetoothLe, options)
        {
            // GATT6 devices use 112-byte BLE packages, smaller than the 155 bytes used for GATT7.
            BlePackageSize = 112;
        }
		
		#region BBG_PreGATT7
		public static Guid DataTransmitCharacteristicsUuid = Guid.Parse("c8f72804-21b2-45b8-87f8-bd49a13eff49");
		public static Guid DataResponseCharacteristicsUuid = Guid.Parse("c8f72fef-21b2-45b8-87f8-bd49a13eff49");
		public static Guid ControlTransmitCharacteristicsUuid = Guid.Parse("c8f75466-21b2-45b8-87f8-bd49a13eff49");
		public static Guid ControlsResponseCharacteristUuid = Guid.Parse("c8f70447-21b2-45b8-87f8-bd49a13eff49");

		/// <summary>
		/// Steps the connection interval down in three stages with a pause before each one, and
		/// stops at the first setting that is refused.
		/// </summary>
		protected override async Task<bool> SendRecommendedConnectionPerformanceSettings()
		{
			// To positively acknowledge connection parameter update on some devices, 
			// the first setting should have no effect and seems to be needed only as workaround
			await Task.Delay(100);
			// The first request exists only so that the updates after it are acknowledged;
			// dropping it can make the later ones fail on some devices.
			if (!await SendConnectionPerformanceSetting(16, 24, 0, 30))	// 20-30 ms
			{
				return false;
			}

			// off/time sync between 2.2 and 1.1 seconds
			await Task.Delay(250); 
			if (!await SendConnectionPerformanceSetting(8, 16, 0, 30))	// 10-20 ms
			{
				return false;
			}

			// off/time sync between 5.1 and 2.1 seconds
			await Task.Delay(250);
			if (!await SendConnectionPerformanceSetting(6, 10, 0, 30))	// 7.5-12.5 ms
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Each lookup can come back null; the factory has only confirmed that the data response
		/// characteristic exists.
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
