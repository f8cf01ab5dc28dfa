/*
 * Keeps the latest active program info of the left and right hearing instruments, read on demand
 * over BLE or pushed by characteristic notifications, and passes it to the UI through the
 * notification manager. ReadActiveProgramInfo and SaveActiveProgramInfo set the per-side fields,
 * and GetLatestActiveProgramInfo copies them into one shared dictionary. RegisterActiveProgramInfo
 * subscribes ActiveProgramInfoNotificationReceived to a device. When the configuration pairs both
 * ears, StartActiveProgramInfoTimer opens a 2000 ms window: the first side to arrive is stored but
 * not sent, the other side's arrival is sent and closes the window, and
 * ActiveProgramInfoTimerExpired handles a window that ends without it. Outside a window, an
 * arrival averages both sides' volume values before the UI update, and notifications flagging new
 * Fb4H data start the Fb4H manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Foundation.Core.BusinessLayer.Utilities;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public class ActiveProgramInfoManager : IActiveProgramInfoManager
    {
        private const string LogTag = "ActiveProgramInfoManager";

        /// <summary>
        /// Length in milliseconds of the binaural window, used both to start the timer and to
        /// restart it.
        /// </summary>
        private const int ActiveProgramInfoTimer = 2 * 1000;

        /// <summary>
        /// The Hi service and the active program info characteristic of the connected firmware (V5
        /// or V6). The characteristic is passed to the parser and to NotifyUi, so it must match what
        /// those expect.
        /// </summary>
        private static string CcsServiceUuid { get { return Services.TaltalinHi; } }
        private static string ActiveProgFileInfoUuid { get { return TaltalinHiService.ActiveProgramInfo; } }

        /// <summary>
        /// Every GetLatestActiveProgramInfo and ReadActiveProgramInfo call returns this one
        /// instance, so all callers share a dictionary whose values change on each later refresh.
        /// </summary>
        private readonly Dictionary<EnumEarSide, ActiveProgramInfo> _activeProgramInfoDictionary;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly IBleNotificationManager _bleNotificationManager;
        /// <summary>
        /// Resolved from the container on first use, like the other managers that BleNotificationManager
        /// resolves, since the Fb4H manager reaches back into this stack.
        /// </summary>
        private IFb4HManager _fb4HManager;
        /// <summary>
        /// Holds only the Left key and is the payload sent to NotifyUi for left updates. Left
        /// notifications reassign its value, but ReadActiveProgramInfo and SaveActiveProgramInfo do
        /// not.
        /// </summary>
        private readonly Dictionary<EnumEarSide, ActiveProgramInfo> _leftActiveProgramInfoDictionary;
        /// <summary>
        /// Holds only the Right key. Besides right notifications, a merge after a left arrival also
        /// points it at the current right object, since a read or save may have replaced that
        /// object.
        /// </summary>
        private readonly Dictionary<EnumEarSide, ActiveProgramInfo> _rightActiveProgramInfoDictionary;
        private readonly ITimer _timer;
        /// <summary>
        /// Side of the most recent notification. In the single-ear case, timer expiry uses it to
        /// choose which dictionary to send.
        /// </summary>
        private EnumEarSide _earSide;
        private bool _isNotificationReceived;

        /// <summary>
        /// A binaural first arrival sets the flag for the other side: a left arrival sets
        /// waiting-for-right, and a right arrival the reverse. Only a closing arrival clears them.
        /// Timer expiry reads them but leaves them set.
        /// </summary>
        private bool _isWaitingForLeftNotification;
        private bool _isWaitingForRightNotification;
        private ActiveProgramInfo _leftActiveProgramInfo;
        /// <summary>
        /// Side that opened the current window. None means no side is held.
        /// StopActiveProgramInfoTimer and the closing arrival reset it.
        /// </summary>
        private EnumEarSide _receivedSide;
        private ActiveProgramInfo _rightActiveProgramInfo;
        private PairedHis _pairedHis;
        private readonly IFoundationConfigurationManager _configurationManager;
        private readonly ILogger _logger;

        /// <summary>
        /// The three dictionaries get their keys here with null values, because the per-side fields
        /// are still null. Later indexer assignments only replace those values.
        /// </summary>
        public ActiveProgramInfoManager(PairedHis pairedHis, IBleAdapter bleAdapter, IBleAnswerParser bleAnswerParser, IBleNotificationManager bleNotificationManager, IFoundationConfigurationManager configurationManager, ITimer timer, ILogger logger)
        {
            _configurationManager = configurationManager;
            _timer = timer;
            _logger = logger;
            _pairedHis = pairedHis;
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;
            _bleNotificationManager = bleNotificationManager;
            _leftActiveProgramInfoDictionary = new Dictionary<EnumEarSide, ActiveProgramInfo>();
            _rightActiveProgramInfoDictionary = new Dictionary<EnumEarSide, ActiveProgramInfo>();
            _activeProgramInfoDictionary = new Dictionary<EnumEarSide, ActiveProgramInfo>();
            _leftActiveProgramInfoDictionary.Add(EnumEarSide.Left, _leftActiveProgramInfo);
            _rightActiveProgramInfoDictionary.Add(EnumEarSide.Right, _rightActiveProgramInfo);
            _activeProgramInfoDictionary.Add(EnumEarSide.Left, _leftActiveProgramInfo);
            _activeProgramInfoDictionary.Add(EnumEarSide.Right, _rightActiveProgramInfo);
        }

        public Dictionary<EnumEarSide, ActiveProgramInfo> GetLatestActiveProgramInfo()
        {
            // The per-side fields are copied in on each call, so values set by a read, a save or a
            // notification show up here. The same dictionary instance is returned every time.
            _activeProgramInfoDictionary[EnumEarSide.Left] = _leftActiveProgramInfo;
            _activeProgramInfoDictionary[EnumEarSide.Right] = _rightActiveProgramInfo;
            return _activeProgramInfoDictionary;
        }

        /// <summary>
        /// Reads the left ear and then the right, one after the other. A missing device leaves that
        /// side's previous value in place. Read failures are logged and give null. Only argument
        /// exceptions are rethrown, wrapped in a BluetoothLeException.
        /// </summary>
        public async Task<Dictionary<EnumEarSide, ActiveProgramInfo>> ReadActiveProgramInfo()
        {
            try
            {
                if (_pairedHis.LeftHi != null)
                {
                    _leftActiveProgramInfo = await ReadActiveProgramInfo(_pairedHis.LeftHi);
                    if (_leftActiveProgramInfo != null)
                    {
                        // The private read returns only the parsed value, so the side is stamped
                        // here before the value is kept.
                        _leftActiveProgramInfo.Side = EnumEarSide.Left;
                    }
                }
                if (_pairedHis.RightHi != null)
                {
                    _rightActiveProgramInfo = await ReadActiveProgramInfo(_pairedHis.RightHi);
                    if (_rightActiveProgramInfo != null)
                    {
                        _rightActiveProgramInfo.Side = EnumEarSide.Right;
                    }
                }
            }
            catch (ArgumentNullException e)
            {
                // ArgumentNullException derives from ArgumentException, so its handler has to come
                // first; C# rejects a derived catch placed after its base type.
                _logger.Log(LogTag, "ArgumentNullException occured in ReadActiveProgramInfo()\n" + e.Message + "\n" + e.StackTrace);
                _logger.File(LogTag, "ArgumentNullException occured in ReadActiveProgramInfo()\n" + e.Message + "\n" + e.StackTrace);
                throw new BluetoothLeException("ArgumentNullException occured in ReadActiveProgramInfo", e);
            }
            catch (ArgumentException e)
            {
                _logger.Log(LogTag, "ArgumentException occured in ReadActiveProgramInfo()\n" + e.Message + "\n" + e.StackTrace);
                _logger.File(LogTag, "ArgumentException occured in ReadActiveProgramInfo()\n" + e.Message + "\n" + e.StackTrace);
                throw new BluetoothLeException("ArgumentException occured in ReadActiveProgramInfo", e);
            }
            // Returns the shared dictionary, so a side whose device is missing still shows its
            // earlier value.
            return GetLatestActiveProgramInfo();
        }

        /// <summary>
        /// A second call while the timer runs restarts the full 2000 ms window instead of adding
        /// another callback.
        /// </summary>
        public void StartActiveProgramInfoTimer()
        {
            if (_timer.IsTimerRunning())
            {
                _timer.RestartTimer(ActiveProgramInfoTimer);
                return;
            }
            // The callback runs ActiveProgramInfoTimerExpired once 2000 ms pass without a restart,
            // or without a stop by a closing notification.
            _timer.StartTimer(ActiveProgramInfoTimer, ActiveProgramInfoTimerExpired);
        }

        /// <summary>
        /// Returns true once notifications are running. Returns false for a null device or for any
        /// failure, which is logged to file only.
        /// </summary>
        public async Task<bool> RegisterActiveProgramInfo(IDevice hi)
        {
            try
            {
                if (hi != null)
                {
                    // The service and characteristic are looked up again on every call; nothing is
                    // cached.
                    var service = await _bleAdapter.GetService(hi, CcsServiceUuid);
                    var characteristic = await _bleAdapter.GetCharacteristic(service, ActiveProgFileInfoUuid);
                    // From here on, each value change on this device calls
                    // ActiveProgramInfoNotificationReceived with the device id, which GetEarSide
                    // maps to a side.
                    await _bleAdapter.StartNotify(characteristic, ActiveProgramInfoNotificationReceived);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                _logger.File(LogTag, e.Message + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Failures are only logged, so the returned task always completes. StopNotify is not
        /// awaited.
        /// </summary>
        public async Task UnRegisterActiveProgramInfo(IDevice hi)
        {
            try
            {
                if (hi != null)
                {
                    var service = await _bleAdapter.GetService(hi, CcsServiceUuid);
                    var characteristic =
                        await _bleAdapter.GetCharacteristic(service, ActiveProgFileInfoUuid);
                    _bleAdapter.StopNotify(characteristic);
                }
            }
            catch (Exception e)
            {
                _logger.File(LogTag, e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// A missing key leaves that side null.
        /// </summary>
        public void SaveActiveProgramInfo(Dictionary<EnumEarSide, ActiveProgramInfo> activeProgramInfos)
        {
            // A null argument leaves both sides as they were. The per-side and shared dictionaries
            // are not touched here; they take the new values at their next refresh.
            if (activeProgramInfos != null)
            {
                ActiveProgramInfo leftActiveProgramInfo;
                activeProgramInfos.TryGetValue(EnumEarSide.Left, out leftActiveProgramInfo);
                ActiveProgramInfo rightActiveProgramInfo;
                activeProgramInfos.TryGetValue(EnumEarSide.Right, out rightActiveProgramInfo);
                _leftActiveProgramInfo = leftActiveProgramInfo;
                _rightActiveProgramInfo = rightActiveProgramInfo;
            }
        }

        private async Task<ActiveProgramInfo> ReadActiveProgramInfo(IDevice hi)
        {
            // Any failure in the lookup, read or parse is written to the file log and becomes
            // null, which the public read then stores for that side.
            try
            {
                if (hi != null)
                {
                    var service = await _bleAdapter.GetService(hi, CcsServiceUuid);
                    var characteristic = await _bleAdapter.GetCharacteristic(service, ActiveProgFileInfoUuid);
                    var data = await _bleAdapter.Read(characteristic);
                    // The parser is keyed by the same characteristic id that the notification path
                    // passes, so both paths parse the same way.
                    ActiveProgramInfo activeProgramInfo = _bleAnswerParser.Parse(ActiveProgFileInfoUuid, data);
                    return activeProgramInfo;
                }
                return null;
            }
            catch (Exception e)
            {
                _logger.File(LogTag, e.Message + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Also clears the received flag and side, so every path that stops the timer ends the
        /// current pairing window.
        /// </summary>
        private void StopActiveProgramInfoTimer()
        {
            if (_timer != null)
            {
                _timer.StopTimer();
            }
            _isNotificationReceived = false;
            _receivedSide = EnumEarSide.None;
        }

        /// <summary>
        /// The timer is stopped first, so the received side is None again before any branch runs.
        /// </summary>
        private void ActiveProgramInfoTimerExpired()
        {
            StopActiveProgramInfoTimer();
            if (GetIsBinaural())
            {
                // With neither flag set, no binaural first arrival is pending. Only the shared
                // dictionary is refreshed, and the UI gets nothing.
                if (!_isWaitingForRightNotification && !_isWaitingForLeftNotification)
                {
                    GetLatestActiveProgramInfo();
                    return;
                }
                // A left arrival set waiting-for-right, so the right dictionary is sent with
                // whatever right value it last held. The flags stay set, so a later arrival
                // outside a window is handled as a new first arrival.
                if (_isWaitingForRightNotification)
                {
                    _bleNotificationManager.NotifyUi(ActiveProgFileInfoUuid, _rightActiveProgramInfoDictionary);
                    return;
                }
                if (_isWaitingForLeftNotification)
                {
                    _bleNotificationManager.NotifyUi(ActiveProgFileInfoUuid, _leftActiveProgramInfoDictionary);
                    return;
                }
            }
            else
            {
                // Single-ear mode: the side of the last notification picks the dictionary. A side
                // of None sends nothing.
                if (EnumEarSide.Left == _earSide)
                {
                    _bleNotificationManager.NotifyUi(ActiveProgFileInfoUuid, _leftActiveProgramInfoDictionary);
                    return;
                }
                if (EnumEarSide.Right == _earSide)
                {
                    _bleNotificationManager.NotifyUi(ActiveProgFileInfoUuid, _rightActiveProgramInfoDictionary);
                }
            }
        }

        private bool GetIsBinaural()
        {
            // PairedHiSide is compared with Equals, so the value is boxed. The result is the same as ==.
            return Equals(_configurationManager.PairedHiSide, EnumEarSide.Both);
        }

        /// <summary>
        /// Runs for each notification from a registered device. Any exception is logged and
        /// swallowed, leaving the state as far as the method got: a null id, a null parser result,
        /// a missing Classifier, or a missing side during the merge.
        /// </summary>
        private void ActiveProgramInfoNotificationReceived(string characteristicUuid, string hiId, byte[] data)
        {
            try
            {
                // An unknown address gives None. The parsed data then goes into neither side and
                // the UI is not notified.
                _earSide = GetEarSide(hiId);
                // If the parser returns null, the next line throws and handling ends in the catch.
                ActiveProgramInfo activeProgramInfo = _bleAnswerParser.Parse(characteristicUuid, data);
                activeProgramInfo.Side = _earSide;
                // Logged only after a successful parse. BitConverter writes hyphen-separated hex
                // pairs, so bytes 10 and 27 log as 0A-1B.
                _logger.Log(LogTag, "ActiveProgramInfo Data (Hex) : " + BitConverter.ToString(data));
                // Runs before any window bookkeeping, so Fb4H work can start even if the merge
                // below throws.
                InitiateFb4HOperations(_earSide, activeProgramInfo);
                if (GetIsBinaural())
                {
                    // While the window is open, the first side to arrive is recorded as received,
                    // so the branch below handles it as the first arrival and the other side's
                    // arrival closes the window.
                    if (_timer.IsTimerRunning() && _receivedSide == EnumEarSide.None)
                    {
                        _receivedSide = _earSide;
                    }
                    // Reached when no window is open, or for the side that opened the current
                    // window, including a repeat of it. Inside a window the value is only stored
                    // and no UI update is sent.
                    if (_receivedSide == EnumEarSide.None || _receivedSide == _earSide)
                    {
                        if (EnumEarSide.Left == _earSide)
                        {
                            _leftActiveProgramInfo = activeProgramInfo;
                            _leftActiveProgramInfoDictionary[_earSide] = _leftActiveProgramInfo;
                            activeProgramInfo.Side = EnumEarSide.Left;
                            // Outside a window the arrival is sent at once after the merge. If the
                            // right side has no info yet, the merge throws: the left value stays
                            // stored, but the UI is not notified and the waiting flags are not
                            // set.
                            if (!_timer.IsTimerRunning())
                            {
                                MergeActiveInfo();
                                _rightActiveProgramInfoDictionary[EnumEarSide.Right] = _rightActiveProgramInfo;
                                _bleNotificationManager.NotifyUi(characteristicUuid, _leftActiveProgramInfoDictionary);
                            }
                            _isWaitingForRightNotification = true;
                            _isWaitingForLeftNotification = false;
                        }
                        else if (EnumEarSide.Right == _earSide)
                        {
                            _rightActiveProgramInfo = activeProgramInfo;
                            _rightActiveProgramInfoDictionary[_earSide] = _rightActiveProgramInfo;
                            activeProgramInfo.Side = EnumEarSide.Right;
                            // Same as the left branch with the sides swapped. A missing left value
                            // makes the merge throw before NotifyUi.
                            if (!_timer.IsTimerRunning())
                            {
                                MergeActiveInfo();
                                _rightActiveProgramInfoDictionary[_earSide] = _rightActiveProgramInfo;
                                _bleNotificationManager.NotifyUi(characteristicUuid, _rightActiveProgramInfoDictionary);
                            }
                            _isWaitingForLeftNotification = true;
                            _isWaitingForRightNotification = false;
                        }
                        _isNotificationReceived = true;
                    }
                    else if (_receivedSide != _earSide)
                    {
                        if (EnumEarSide.Left == _earSide)
                        {
                            _leftActiveProgramInfo = activeProgramInfo;
                            _leftActiveProgramInfoDictionary[_earSide] = _leftActiveProgramInfo;
                            _bleNotificationManager.NotifyUi(characteristicUuid, _leftActiveProgramInfoDictionary);
                        }
                        else if (EnumEarSide.Right == _earSide)
                        {
                            _rightActiveProgramInfo = activeProgramInfo;
                            _rightActiveProgramInfoDictionary[_earSide] = _rightActiveProgramInfo;
                            _bleNotificationManager.NotifyUi(characteristicUuid, _rightActiveProgramInfoDictionary);
                        }
                        _isNotificationReceived = true;
                        _receivedSide = EnumEarSide.None;
                        _isWaitingForLeftNotification = _isWaitingForRightNotification = false;
                        // Stopping the timer here keeps the expiry callback from sending a second
                        // update for this window.
                        StopActiveProgramInfoTimer();
                    }
                }
                else
                {
                    // Single-ear mode has no window and no merge. Each left or right arrival is
                    // sent at once, and any running timer is stopped, even when the side is None.
                    if (EnumEarSide.Left == _earSide)
                    {
                        _leftActiveProgramInfoDictionary[_earSide] = activeProgramInfo;
                        _leftActiveProgramInfo = activeProgramInfo;
                        _bleNotificationManager.NotifyUi(characteristicUuid, _leftActiveProgramInfoDictionary);
                    }
                    else if (EnumEarSide.Right == _earSide)
                    {
                        _rightActiveProgramInfoDictionary[_earSide] = activeProgramInfo;
                        _rightActiveProgramInfo = activeProgramInfo;
                        _bleNotificationManager.NotifyUi(characteristicUuid, _rightActiveProgramInfoDictionary);
                    }
                    StopActiveProgramInfoTimer();
                }
            }
            catch (Exception e)
            {
                _logger.Log(LogTag, "AnswerParserException occured in ActiveProgramInfoNotificationReceived()\n" + e.Message + "\n" + e.StackTrace);
                _logger.File(LogTag, "AnswerParserException occured in ActiveProgramInfoNotificationReceived()\n" + e.Message + "\n" + e.StackTrace);
            }
        }

        private void InitiateFb4HOperations(EnumEarSide earSide, ActiveProgramInfo activeProgramInfo)
        {
            if (GetIsBinaural())
            {
                // With both ears paired, only the right side's flag starts Fb4H, so a flag raised
                // by the left side alone starts nothing.
                if (earSide == EnumEarSide.Right && activeProgramInfo.Classifier.Fb4HNewData)
                {
                    _logger.Log(LogTag, "Fb4HNewData is true from right HI");
                    ResolveContainerObjects();
                    _fb4HManager.StartFb4HOperations();
                    return;
                }
            }
            else if (activeProgramInfo.Classifier.Fb4HNewData)
            {
                _logger.Log(LogTag, "Fb4HNewData is true from connected HI");
                ResolveContainerObjects();
                _fb4HManager.StartFb4HOperations();
            }
        }

        private void ResolveContainerObjects()
        {
            // The manager is resolved once, on first need. The scope is disposed right away, and
            // the field keeps the resolved instance for later calls.
            if (_fb4HManager == null)
            {
                using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
                {
                    _fb4HManager = scope.Resolve<IFb4HManager>();
                }
            }
        }

        private EnumEarSide GetEarSide(string hiId)
        {
            // string.Equals compares ordinally and is case-sensitive. Left is checked first, so it
            // wins if both configured addresses match. A null id throws here.
            if (hiId.Equals(_configurationManager.RfAddressLeft))
            {
                return EnumEarSide.Left;
            }
            if (hiId.Equals(_configurationManager.RfAddressRight))
            {
                return EnumEarSide.Right;
            }
            return EnumEarSide.None;
        }

        private void MergeActiveInfo()
        {
            // Both per-side objects must be set, or this throws a NullReferenceException. Integer
            // division truncates toward zero: 5 and 8 give 6, and -3 and 0 give -1.
            int leftVcPosition = _leftActiveProgramInfo.UserControl.CurrentVcPosition;
            int rightVcPosition = _rightActiveProgramInfo.UserControl.CurrentVcPosition;
            int mergedVcPosition = (leftVcPosition + rightVcPosition) / 2;
            _leftActiveProgramInfo.UserControl.CurrentVcPosition = mergedVcPosition;
            _rightActiveProgramInfo.UserControl.CurrentVcPosition = mergedVcPosition;
            int leftTinnitusVc = _leftActiveProgramInfo.UserControl.TinnitusVc;
            int rightTinnitusVc = _rightActiveProgramInfo.UserControl.TinnitusVc;
            // Tinnitus volume is averaged the same way. Both objects are changed in place, so
            // every dictionary holding them sees the merged values.
            int mergedTinnitusVc = (leftTinnitusVc + rightTinnitusVc) / 2;
            _leftActiveProgramInfo.UserControl.TinnitusVc = mergedTinnitusVc;
            _rightActiveProgramInfo.UserControl.TinnitusVc = mergedTinnitusVc;
        }
    }
}
