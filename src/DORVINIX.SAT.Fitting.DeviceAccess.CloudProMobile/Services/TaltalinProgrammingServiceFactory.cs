/*
 * Chooses the programming-service class for a hearing aid by probing its GATT characteristics. It
 * gets the programming service from the device and checks which data-response characteristic
 * exists. GATT7 is tried before GATT6, so a device exposing both gets the GATT7 service, and if
 * neither exists a CloudProException is thrown. Each call builds a new service object from the
 * container's logger and Bluetooth instance plus the given options.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{
    public class TaltalinProgrammingServiceFactory : ITaltalinProgrammingServiceFactory
    {
        /// <summary>
        /// Creates the programming service that matches the GATT version of the hearing aid
        /// </summary>
        /// <returns>A TaltalinProgrammingService for GATT7 or GATT6</returns>
        /// <param name="hearingAid">Hearing aid.</param>
        /// <param name="options">Options.</param>
        public async Task<ITaltalinProgrammingService> Create(IDevice hearingAid, CloudProgrammerOptions options)
        {
            var programmingSvc = await hearingAid.GetServiceAsync(TaltalinProgrammingService.TaltalinProgrammingServiceGuid);

            if (await programmingSvc.GetCharacteristicAsync(TaltalinProgrammingServiceGatt7.DataResponseCharacteristicsUuid) != null)
            {
                return new TaltalinProgrammingServiceGatt7(Mvx.Resolve<ILogger>(), Mvx.Resolve<IBluetoothLE>(), options);
            }

            if (await programmingSvc.GetCharacteristicAsync(TaltalinProgrammingServiceGatt6.DataResponseCharacteristicsUuid) != null)
            {
                return new TaltalinProgrammingServiceGatt6(Mvx.Resolve<ILogger>(), Mvx.Resolve<IBluetoothLE>(), options);
            }
            
            // There is no fallback, so callers must handle this exception rather than expect a
            // null result.
            throw new CloudProException(FittingApps.FitAppBaseContracts.CloudProErrorCode.HaBleCommandGattNotDefined, "GATT Version could not be detected");
        }
    }
}
