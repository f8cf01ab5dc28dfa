/*
 * Reads a device's firmware version. It finds the device information service, reads the firmware
 * characteristic's bytes and hands them to the answer parser, keyed by the characteristic UUID.
 * Nothing is caught, so any lookup, read or parse failure reaches the caller as an exception.
 */
using System;
using System.Threading.Tasks;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using Plugin.BLE.Abstractions.Contracts;

namespace GalneNix.Services.Bluetooth
{
    public class BluetoothDeviceInformationService : IBluetoothDeviceInformationService
    {
        private const string DeviceInformationUuid = "0000180A-0000-1000-8000-00805F9B34FB";
        private const string FirmwareUuid = "00002A26-0000-1000-8000-00805F9B34FB";

        private readonly IBleAdapter _bleAdapter;
        private readonly BluetoothLE.Core.BusinessLayer.AnswerParser.IBleAnswerParser _bleAnswerParser;

        public BluetoothDeviceInformationService(IBleAdapter bleAdapter, BluetoothLE.Core.BusinessLayer.AnswerParser.IBleAnswerParser bleAnswerParser)
        {
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;
        }

        private async Task<IService> GetDeviceInformationService(IDevice deviceToReadFrom)
        {
            return await _bleAdapter.GetService(deviceToReadFrom, DeviceInformationUuid);
        }

        public async Task<string> GetFirmwareVersion(IDevice deviceToReadFrom)
        {
            var informationService = await GetDeviceInformationService(deviceToReadFrom);
            var firmwareVersionCharacteristic = await  _bleAdapter.GetCharacteristic(informationService, FirmwareUuid);
            var firmwareVersionInBytes = await _bleAdapter.Read(firmwareVersionCharacteristic);
            // The parser's result is dynamic, so its conversion to string happens at runtime on
            // return; a non-string result throws there rather than at compile time.
            dynamic parsedFirmwareVersion = _bleAnswerParser.Parse(FirmwareUuid, firmwareVersionInBytes);
            return parsedFirmwareVersion;
        }
    }
}
