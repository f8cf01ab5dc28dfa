/*
 * Reads which ear a connected hearing aid is set up for and refreshes its signal strength over
 * BLE. DetectHiSideConfig first requires the device to be connected through SanityCheck. It then
 * looks up a service and a characteristic inside it, reads the characteristic and maps its single
 * byte to Side.Left or Side.Right. Any missing piece or unexpected value ends in a
 * CloudProException. The service and characteristic it finds are kept in instance fields and
 * replaced on each call.
 */
using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;
using MvvmCross.Platform;
using Plugin.BLE.Abstractions;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{
    public class TaltalinBleService : ITaltalinBleService
    {
        public static readonly Guid TaltalinHiServiceGuid = Guid.Parse("C8F7d5ad-21B2-45B8-87F8-BD49A13EFF49"); 
        private static readonly Guid EarConfigCharacteristicsGuid = Guid.Parse("8B8246C8-0F0C-40BB-B422-3770FA72A864");

        private readonly ILogger _logger;
        /// <summary>
        /// Set by DetectHiSideConfig and overwritten on each call, also when a later step throws;
        /// nothing else in this class reads them.
        /// </summary>
        private IService _hiService = null;
        private ICharacteristic _earCharacteristics = null;

        public TaltalinBleService(ILogger logger)
        {
            _logger = logger;
        }

        public async Task<Side> DetectHiSideConfig(IDevice device)
        {
            // Throws before any BLE call when the device is not connected.
            SanityCheck(device);

            _hiService = await device.GetServiceAsync(TaltalinHiServiceGuid);
            
            // If the aid lacks this service, _hiService may be null, and a CloudProException
            // is thrown.
            if (_hiService == null)
            {
                var errStr = "DetectHiSideConfig: Could not read side of hearing aid. Service not found.";
                _logger.Log(new LogMessage(errStr, LogMessageType.Error));
                throw new CloudProException(CloudProErrorCode.Unknown, errStr);
            }
            _earCharacteristics = await _hiService.GetCharacteristicAsync(EarConfigCharacteristicsGuid);
            if (_earCharacteristics == null)
            {
                var errStr = "DetectHiSideConfig: Could not read side of hearing aid. Characteristic not found.";
                _logger.Log(new LogMessage(errStr, LogMessageType.Error));
                throw new CloudProException(CloudProErrorCode.Unknown, errStr);
            }
            
            var result = await _earCharacteristics.ReadAsync();
            if (result == null)
            {
                var errStr = "DetectHiSideConfig: Could not read side of hearing aid. Result is null.";
                _logger.Log(new LogMessage(errStr, LogMessageType.Error));
                throw new CloudProException(CloudProErrorCode.Unknown, errStr);
            }
            // BitConverter.ToString writes the bytes as dash-separated hex pairs, e.g. a single
            // byte 1 is logged as 01.
            _logger.Log(new LogMessage($"DetectHiSideConfig: Ear side content read out: {BitConverter.ToString(result)}"));

            // Exactly one byte is required: an empty read or, for example, a two-byte read throws
            // with the length in the message.
            if (result.Length == 0 || result.Length > 1)
            {
                var errStr = $"DetectHiSideConfig: Could not read side of hearing aid. Result array length is {result.Length}.";
                _logger.Log(new LogMessage(errStr, LogMessageType.Error));
                throw new CloudProException(CloudProErrorCode.Unknown, errStr);
            }

            Side resultingSide;
            // 0x00 maps to Left and 0x01 to Right; any other byte, e.g. 0x02, throws, and unlike
            // the other failures no log line is written first.
            switch(result[0])
            {    
                case 0x00:
                    resultingSide = Side.Left; break;
                case 0x01:
                    resultingSide = Side.Right; break;
                default:
                    throw new CloudProException(CloudProErrorCode.Unknown, "Invalid side information in DetectHiSideConfig content!");
            }
            var resultStr = $"DetectHiSideConfig: returning {resultingSide}.";
            _logger.LogLocalAndAnalytics(new LogMessage(resultStr), methodName: nameof(DetectHiSideConfig));
            return resultingSide;
        }

        private void SanityCheck(IDevice device)
        {
            // Only Connected passes; every other device state throws with NoConnection.
            if (device.State == Plugin.BLE.Abstractions.DeviceState.Connected) return;
            

            var logMsg = new LogMessage("IDevice is not connected (DetectHiSideConfig)", LogMessageType.Error);
            // The logger is resolved from the MvvmCross container here rather than taken from the
            // _logger field.
            Mvx.Resolve<ILogger>().Log(logMsg);
            throw new CloudProException(CloudProErrorCode.NoConnection, logMsg.Message);
        }

        public async Task<int> GetRssiOfDevice(IDevice device)
        {           
            // The RSSI is refreshed from the device before the property is read. Exceptions are
            // not caught here; HearingAidDataStore.GetRssiOfConnectedDevice turns them into -1000.
            await device.UpdateRssiAsync();
            return device.Rssi;
        }
    }
}
