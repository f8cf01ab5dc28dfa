/*
 * Reads which ear a device is on. It finds the service named by HiInformation.TaltalinHiServiceV6,
 * reads the side characteristic, parses the bytes and returns the value as an EnumEarSide inside a
 * GetEarSideResult. Any failure along the way becomes an unsuccessful result with
 * EnumEarSide.None.
 */
using System;
using System.Threading.Tasks;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Models.Bluetooth;
using Plugin.BLE.Abstractions.Contracts;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Configuration;

namespace GalneNix.Services.Bluetooth
{
    public class BluetoothHiService : IBluetoothHiService
    {
        private const string DeviceSideUuid = "8B8246C8-0F0C-40BB-B422-3770FA72A864";

        private readonly IBleAdapter _bleAdapter;
        private readonly BluetoothLE.Core.BusinessLayer.AnswerParser.IBleAnswerParser _bleAnswerParser;

        public BluetoothHiService(IBleAdapter bleAdapter, BluetoothLE.Core.BusinessLayer.AnswerParser.IBleAnswerParser bleAnswerParser)
        {
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;
        }

        private async Task<IService> GetHiService(IDevice deviceToBeReadFrom)
        {
            return await _bleAdapter.GetService(deviceToBeReadFrom, HiInformation.TaltalinHiServiceV6);
        }

        public async Task<GetEarSideResult> GetEarSideFor(IDevice deviceToBeReadFrom)
        {
            int earSide;
            try
            {
                var sideCharacteristic = await (await GetHiService(deviceToBeReadFrom)).GetCharacteristicAsync(Guid.Parse(DeviceSideUuid));
                var earSideBits = await _bleAdapter.Read(sideCharacteristic);
                // The parsed value must convert to int; if it does not, the exception is caught
                // like any read failure.
                earSide = _bleAnswerParser.Parse(DeviceSideUuid, earSideBits);
            }
            catch (Exception e)
            {
                return new GetEarSideResult(false, e.Message, EnumEarSide.None);
            }

            // The parser gives the side as an EnumEarSide value.
            var earSideEnum = (EnumEarSide)earSide;
            return new GetEarSideResult(true, String.Empty, earSideEnum);
        }
    }
}
