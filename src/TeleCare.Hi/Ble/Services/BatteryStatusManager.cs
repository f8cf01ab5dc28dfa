/*
 * Reads and streams hearing-instrument battery levels over BLE, using the standard Battery Service
 * and its Battery Level characteristic. ReadBatteryStatus() polls each paired side in turn and
 * returns a per-side map. RegisterBatteryStatus subscribes a device so that each notification is
 * parsed, tagged with an ear side by matching the device id against the configured BLE addresses,
 * and forwarded to the notification manager. Reads and subscription changes both resolve the
 * service first and then the characteristic through the adapter. The same UUID string is handed to
 * the parser so it can choose how to decode the bytes.
 */
using Telravio.Core.Logging;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TeleCare.Hi.Models;
using TeleCare.Hi.Services;
using TeleCare.Hi.Ble.Services;
using TeleCare.Hi.Ble.Parser;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Ble.Services
{
    public class BatteryStatusManager : IBatteryStatusManager
    {
        private const string LogTag = "BatteryStatusManager";
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly IBleNotificationManager _bleNotificationManager;
        private readonly PairedHis _pairedHis;
        private readonly IHiConfigurationInfoService _hiConfigurationInfoService;

        public BatteryStatusManager(PairedHis pairedHis, IBleAdapter bleAdapter, IBleAnswerParser bleAnswerParser, IBleNotificationManager bleNotificationManager, IHiConfigurationInfoService hiConfigurationInfoService)
        {
            _hiConfigurationInfoService = hiConfigurationInfoService;
            _pairedHis = pairedHis;
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;
            _bleNotificationManager = bleNotificationManager;
        }

        /// <summary>
        /// Reads the left side and then the right, awaiting each before starting the next. A side
        /// that is not paired is left out of the result, so with neither side paired the dictionary
        /// is empty. Exceptions other than the two argument types below propagate unwrapped.
        /// </summary>
        public async Task<Dictionary<EnumSide, int>> ReadBatteryStatus()
        {
            try
            {
                var batteryStates = new Dictionary<EnumSide, int>();
                var lefis = _pairedHis.LeftHi;
                var righis = _pairedHis.RightHi;

                if (lefis != null)
                {
                    var batteryStateLeft = await ReadBatteryStatus(lefis);
                    batteryStates.Add(EnumSide.Left, batteryStateLeft);
                }

                if (righis != null)
                {
                    var batteryStateRight = await ReadBatteryStatus(righis);
                    batteryStates.Add(EnumSide.Right, batteryStateRight);
                }

                return batteryStates;
            }
            catch (ArgumentNullException ex)
            {
                // This catch must come before the ArgumentException one, because
                // ArgumentNullException derives from it; in the reverse order the compiler rejects
                // the later catch as unreachable. Both handlers log the error and rethrow it
                // wrapped in a plain Exception.
                Log.Message("ArgumentNullException occured in ReadBatteryStatus()\n" + ex.Message + "\n" + ex.StackTrace);
                Log.Message("ArgumentNullException occured in ReadBatteryStatus()\n" + ex.Message + "\n" + ex.StackTrace);
                Log.Exception(ex);
                throw new Exception("ArgumentNullException occured in ReadBatteryStatus", ex);
            }
            catch (ArgumentException ex)
            {
                Log.Message("ArgumentException occured in ReadBatteryStatus()\n" + ex.Message + "\n" + ex.StackTrace);
                Log.Message("ArgumentException occured in ReadBatteryStatus()\n" + ex.Message + "\n" + ex.StackTrace);
                Log.Exception(ex);
                throw new Exception("ArgumentException occured in ReadBatteryStatus", ex);
            }
        }

        #region [   HI Register/UnRegister BatteryStatus   ]

        /// <summary>
        /// Returns false without touching the adapter when hi is null. Otherwise any adapter
        /// failure propagates to the caller. Once subscribed, each value change is delivered to
        /// BatteryStatusNotificationReceived.
        /// </summary>
        public async Task<bool> RegisterBatteryStatus(IDevice hi)
        {
            if (hi != null)
            {
                var batteryService = await _bleAdapter.GetService(hi, "0000180F-0000-1000-8000-00805F9B34FB");
                var characteristic = await _bleAdapter.GetCharacteristic(batteryService, "00002A19-0000-1000-8000-00805F9B34FB");
                await _bleAdapter.StartNotify(characteristic, BatteryStatusNotificationReceived);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Mirrors RegisterBatteryStatus but gives the caller nothing to await, so failures are
        /// only logged here and a null device is ignored.
        /// </summary>
        public async void UnRegisterBatteryStatus(IDevice hi)
        {
            try
            {
                if (hi != null)
                {
                    var batteryService = await _bleAdapter.GetService(hi, "0000180F-0000-1000-8000-00805F9B34FB");
                    var characteristic = await _bleAdapter.GetCharacteristic(batteryService, "00002A19-0000-1000-8000-00805F9B34FB");
                    _bleAdapter.StopNotify(characteristic);
                }
            }
            catch (Exception ex)
            {
                Log.Message("Exception occured in UnRegisterBatteryStatus()\n" + ex.Message + "\n" + ex.StackTrace);
                Log.Exception(ex);
            }
        }

        #endregion

        #region [   HI Read BatteryStatus   ]

        private async Task<int> ReadBatteryStatus(IDevice hi)
        {
            if (hi != null)
            {
                var batteryService = await _bleAdapter.GetService(hi, "0000180F-0000-1000-8000-00805F9B34FB");
                var characteristic = await _bleAdapter.GetCharacteristic(batteryService, "00002A19-0000-1000-8000-00805F9B34FB");
                if (characteristic != null)
                {
                    var readBatteryState = await _bleAdapter.Read(characteristic);
                    // Passing the characteristic UUID lets the parser pick the decoding that turns
                    // the raw bytes into an int.
                    return _bleAnswerParser.Parse("00002A19-0000-1000-8000-00805F9B34FB", readBatteryState);
                }
            }
            // Returns 50 instead of a parsed level when the device is null or the characteristic
            // lookup yields null.
            return 50;
        }

        /// <summary>
        /// Runs for each Battery Level notification. Exceptions are logged and swallowed so they do
        /// not escape this callback.
        /// </summary>
        private void BatteryStatusNotificationReceived(string charactersticUuid, string hiId, byte[] data)
        {
            try
            {
                var side = GetEarSide(hiId);
                int batteryStatus = _bleAnswerParser.Parse(charactersticUuid, data);

                // The UI payload is a one-entry map from ear side to level, passed to NotifyUi
                // together with the characteristic UUID. A device matching neither configured
                // address arrives as EnumSide.Undefined.
                var dic = new Dictionary<EnumSide, dynamic>
                {
                    {side, batteryStatus}
                };
                _bleNotificationManager.NotifyUi(charactersticUuid, dic);
            }
            catch (Exception ex)
            {
                Log.Message("Exception occured in BatteryStatusNotificationReceived()\n" + ex.Message + "\n" + ex.StackTrace);
                Log.Message("Exception occured in BatteryStatusNotificationReceived()\n" + ex.Message + "\n" + ex.StackTrace);
                Log.Exception(ex);
            }
        }


        #endregion

        #region [   Private Ble Methods   ]

        /// <summary>
        /// The left address is checked first, so if both configured addresses were equal the device
        /// would count as Left. A null hiId throws here, and BatteryStatusNotificationReceived
        /// catches and logs it.
        /// </summary>
        private EnumSide GetEarSide(string hiId)
        {
            if (hiId.Equals(_hiConfigurationInfoService.LeftHiBleAddress))
                return EnumSide.Left;
            if (hiId.Equals(_hiConfigurationInfoService.RightHiBleAddress))
                return EnumSide.Right;

            return EnumSide.Undefined;
        }

        #endregion



    }
}
