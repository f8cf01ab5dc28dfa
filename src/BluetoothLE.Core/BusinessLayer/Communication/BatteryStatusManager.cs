/*
 * Keeps the battery level of the left and right paired devices in one shared dictionary, filled
 * two ways. ReadBatteryStatus reads each present device on demand. RegisterBatteryStatus
 * subscribes to notifications, and their handler parses each update, stores it under the side
 * matched by address and pushes the whole dictionary to the UI. Both paths write into the same
 * dictionary instance that ReadBatteryStatus and GetLatestBatteryStatus return, so callers holding
 * it see later updates. Entries start at InvalidBatteryLevel (-1) and fall back to it when a read
 * fails.
 */
using Autofac;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public class BatteryStatusManager : IBatteryStatusManager
    {
        #region Private Member

        private const string LogTag = "BatteryStatusManager";
        /// <summary>
        /// Shared by the read and notification paths and handed out by reference; seeded with Left
        /// and Right at -1 so indexing those two keys never misses.
        /// </summary>
        private readonly Dictionary<EnumEarSide, int> _batteryStatusDictionary;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly IBleNotificationManager _bleNotificationManager;
        private readonly IFoundationConfigurationManager _configurationManager;
        private readonly ILogger _logger;
        private readonly IAppCenterTracker _appCenterTracker;
        private readonly PairedHis _pairedHis;

        #endregion Private Member

        #region Public Member

        public int InvalidBatteryLevel { get; }

        public int LowBatteryThreshold { get; }

        #endregion Public Member

        #region Constructor

        public BatteryStatusManager(IFoundationConfigurationManager configurationManager, PairedHis pairedHis, IBleAdapter bleAdapter,
            IBleAnswerParser bleAnswerParser, ILogger logger, IAppCenterTracker appCenterTracker, IBleNotificationManager bleNotificationManager)
        {
            _configurationManager = configurationManager;
            _pairedHis = pairedHis;
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;
            _logger = logger;
            _bleNotificationManager = bleNotificationManager;
            _appCenterTracker = appCenterTracker;
            // Assigned before the dictionary below is built, so both seed entries hold -1.
            InvalidBatteryLevel = -1;
            LowBatteryThreshold = 20;

            _batteryStatusDictionary = new Dictionary<EnumEarSide, int>
                    {
                        { EnumEarSide.Left, InvalidBatteryLevel},
                        { EnumEarSide.Right, InvalidBatteryLevel},
                    };
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Reads left, then right, one after the other. A side with no paired device keeps its
        /// previous entry (initially -1), and a failed read stores -1 through the private overload.
        /// Returns the shared dictionary itself, not a copy.
        /// </summary>
        public async Task<Dictionary<EnumEarSide, int>> ReadBatteryStatus()
        {
            IDevice leftHi = _pairedHis.LeftHi;
            IDevice rightHi = _pairedHis.RightHi;

            try
            {
                if (null != leftHi)
                {
                    int batteryLevel = await ReadBatteryStatus(leftHi);
                    _batteryStatusDictionary[EnumEarSide.Left] = batteryLevel;
                }

                if (null != rightHi)
                {
                    int batteryLevel = await ReadBatteryStatus(rightHi);
                    _batteryStatusDictionary[EnumEarSide.Right] = batteryLevel;
                }

                return _batteryStatusDictionary;
            }
            catch (ArgumentNullException exception)
            {
                // ArgumentNullException is caught before ArgumentException because it derives from
                // it; both are logged, tracked and rethrown wrapped in BluetoothLeException.
                _logger.Log(LogTag, "ArgumentNullException occured in ReadBatteryStatus()\n" + exception.Message + "\n" + exception.StackTrace);
                _logger.File(LogTag, "ArgumentNullException occured in ReadBatteryStatus()\n" + exception.Message + "\n" + exception.StackTrace);
                _appCenterTracker.TrackEvents(exception);
                throw new BluetoothLeException("ArgumentNullException occured in ReadBatteryStatus", exception);
            }
            catch (ArgumentException exception)
            {
                _logger.Log(LogTag, "ArgumentException occured in ReadBatteryStatus()\n" + exception.Message + "\n" + exception.StackTrace);
                _logger.File(LogTag, "ArgumentException occured in ReadBatteryStatus()\n" + exception.Message + "\n" + exception.StackTrace);
                _appCenterTracker.TrackEvents(exception);
                throw new BluetoothLeException("ArgumentException occured in ReadBatteryStatus", exception);
            }
        }

        /// <summary>
        /// Subscribes BatteryStatusNotificationReceived to the characteristic that PairedHis looks
        /// up for this device; returns false without subscribing for a null device, otherwise true
        /// once StartNotify completes.
        /// </summary>
        public async Task<bool> RegisterBatteryStatus(IDevice hi)
        {
            if (null != hi)
            {
                ICharacteristic characteristic = _pairedHis.GetCharacteristic(hi, "00002A19-0000-1000-8000-00805F9B34FB");
                await _bleAdapter.StartNotify(characteristic, BatteryStatusNotificationReceived);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counterpart of RegisterBatteryStatus on the same characteristic UUID; a null device does
        /// nothing.
        /// </summary>
        public async Task UnRegisterBatteryStatus(IDevice hi)
        {
            if (null != hi)
            {
                ICharacteristic characteristic = _pairedHis.GetCharacteristic(hi, "00002A19-0000-1000-8000-00805F9B34FB");
                _bleAdapter.StopNotify(characteristic);
            }
        }

        /// <summary>
        /// Returns the cached values without any BLE traffic; the same instance is changed by later
        /// reads and notifications.
        /// </summary>
        public Dictionary<EnumEarSide, int> GetLatestBatteryStatus()
        {
            return _batteryStatusDictionary;
        }

        #endregion Public Methods

        #region Private Method

        /// <summary>
        /// Looks up the service and characteristic, reads the raw bytes and lets the answer parser
        /// turn them into a level keyed by the characteristic UUID. Returns InvalidBatteryLevel for
        /// a null device, a missing characteristic or a BluetoothLeException, which is only written
        /// to the log file. Other exception types propagate to the public overload.
        /// </summary>
        private async Task<int> ReadBatteryStatus(IDevice hi)
        {
            try
            {
                if (null != hi)
                {
                    IService batteryService = await _bleAdapter.GetService(hi, "0000180F-0000-1000-8000-00805F9B34FB");
                    ICharacteristic batteryCharacteristic = await _bleAdapter.GetCharacteristic(batteryService, "00002A19-0000-1000-8000-00805F9B34FB");
                    if (null != batteryCharacteristic)
                    {
                        byte[] data = await _bleAdapter.Read(batteryCharacteristic);
                        return _bleAnswerParser.Parse("00002A19-0000-1000-8000-00805F9B34FB", data);
                    }
                }
            }
            catch (BluetoothLeException exception)
            {
                _logger.File(LogTag, exception.Message + exception.StackTrace);
            }

            return InvalidBatteryLevel;
        }

        /// <summary>
        /// Notification callback passed to StartNotify; the side is found by matching hiId against
        /// the configured addresses.
        /// </summary>
        private void BatteryStatusNotificationReceived(string charactersticUuid, string hiId, byte[] data)
        {
            try
            {
                EnumEarSide earSide = GetEarSide(hiId);
                int batteryStatus = _bleAnswerParser.Parse(charactersticUuid, data);
                // A device matching neither address maps to EnumEarSide.None, which is not seeded,
                // so it is added as a new key here and overwritten by later updates.
                if (_batteryStatusDictionary.ContainsKey(earSide))
                    _batteryStatusDictionary[earSide] = batteryStatus;
                else _batteryStatusDictionary.Add(earSide, batteryStatus);
                // The UI receives the whole dictionary, so every update reports both sides.
                _bleNotificationManager.NotifyUi(charactersticUuid, _batteryStatusDictionary);
            }
            catch (AnswerParserException exception)
            {
                // Parse failures are logged and tracked but not rethrown; the stored value stays
                // unchanged and no UI update is sent.
                _logger.Log(LogTag, "AnswerParserException occured in BatteryStatusNotificationReceived()\n" + exception.Message + "\n" + exception.StackTrace);
                _logger.File(LogTag, "AnswerParserException occured in BatteryStatusNotificationReceived()\n" + exception.Message + "\n" + exception.StackTrace);
                _appCenterTracker.TrackEvents(exception);
            }
        }

        /// <summary>
        /// Plain string Equals, so the match is exact and case-sensitive; hiId must not be null.
        /// </summary>
        private EnumEarSide GetEarSide(string hiId)
        {
            if (hiId.Equals(_configurationManager.RfAddressLeft))
                return EnumEarSide.Left;
            if (hiId.Equals(_configurationManager.RfAddressRight))
                return EnumEarSide.Right;
            return EnumEarSide.None;
        }

        #endregion Private Method
    }
}
