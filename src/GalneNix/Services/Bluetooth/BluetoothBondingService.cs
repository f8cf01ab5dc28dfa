/*
 * Looks up a BLE device's bonding service, then writes a device-type value to one of its
 * characteristics and reports the write's outcome as a WriteDeviceTypeResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BluetoothLE.Core.BusinessLayer.Communication;
using GalneNix.Models.Bluetooth;
using Plugin.BLE.Abstractions.Contracts;

namespace GalneNix.Services.Bluetooth
{
    public class BluetoothBondingService : IBluetoothBondingService
    {
        private const string BondingUuid = "0A23AE62-C4C2-43D1-87B1-E8C83839A063";
        private static readonly Guid DeviceTypeUuid = Guid.Parse("62DCC92F-59C2-4228-9A11-C85F18773530");

        private readonly IBleAdapter _bleAdapter;

        public BluetoothBondingService(IBleAdapter bleAdapter)
        {
            _bleAdapter = bleAdapter;
        }

        private async Task<IService> GetBondingServiceAsync(IDevice deviceToReadOut)
        {
            return await _bleAdapter.GetService(deviceToReadOut, BondingUuid);
        }

        public async Task<WriteDeviceTypeResult> WriteDeviceType(IDevice deviceToWriteTo, IEnumerable<byte> deviceTypeInBytes)
        {
            // The service lookup is outside the try, so a failure there propagates as an exception
            // instead of a failed result.
            var bondingService = await GetBondingServiceAsync(deviceToWriteTo);
            try
            {
                var deviceTypeCharacteristic = await bondingService.GetCharacteristicAsync(DeviceTypeUuid);
                // WithoutResponse sends the write without asking the device to acknowledge it.
                deviceTypeCharacteristic.WriteType = Plugin.BLE.Abstractions.CharacteristicWriteType.WithoutResponse;
                var writeSuccess = await deviceTypeCharacteristic.WriteAsync(deviceTypeInBytes.ToArray());
                // The message carries the write result as text ("True"/"False"), and Success
                // mirrors that write result.
                return new WriteDeviceTypeResult(writeSuccess, writeSuccess.ToString());
            }
            catch(Exception e)
            {
                // A missing characteristic, a null service and a failed write all end here, with
                // the exception message as the result's message.
                return new WriteDeviceTypeResult(false, e.Message);
            }
        }
    }
}
