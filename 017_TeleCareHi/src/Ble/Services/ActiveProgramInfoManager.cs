using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;
using TeleCare.Hi.Services;

namespace TeleCare.Hi.Ble.Services
{
    /// <summary>
    /// Tracks the active-program state of the left and right hearing aids, from direct reads and
    /// from change notifications. In binaural mode it collects both ears' notifications inside a
    /// timer window and averages their volume values. Not synchronized: notification callbacks and
    /// timer expiry all write the same fields.
    /// </summary>
    public class ActiveProgramInfoManager : IActiveProgramInfoManager
    {
        private const string LogTag = "ActiveProgramInfoManager";

        /// <summary>
        /// Length of the window, in milliseconds, for pairing left and right notifications. 2 *
        /// 1000 = 2000 ms.
        /// </summary>
        private const int ActiveProgramInfoTimer = 2 * 1000;

        /// <summary>
        /// The service and characteristic identifiers differ only in their second group. Both are
        /// passed to the parser and to NotifyUi, so they must match what those expect.
        /// </summary>
        private const string CcsServiceUuid = "8B821572-0F0C-40BB-B422-3770FA72A864";
        private const string ActiveProgFileInfoUuid = "8B8225E0-0F0C-40BB-B422-3770FA72A864";

        private readonly Dictionary<EnumSide, ActiveProgramInfo> _activeProgramInfoDictionary;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly IBleNotificationManager _bleNotificationManager;
        private readonly IFb4HManager _fb4HManager;
        /// <summary>
        /// Each of these per-side dictionaries holds one key for its own ear. Only that entry is
        /// rewritten before the dictionary is handed to NotifyUi.
        /// </summary>
        private readonly Dictionary<EnumSide, ActiveProgramInfo> _leftActiveProgramInfoDictionary;
        private readonly Dictionary<EnumSide, ActiveProgramInfo> _rightActiveProgramInfoDictionary;
        private ITimer _timer;
        private EnumSide _earSide;
        private bool _isNotificationReceived;

        private bool _isWaitingForLeftNotification;
        private bool _isWaitingForRightNotification;
        private ActiveProgramInfo _leftActiveProgramInfo;
        private EnumSide _receivedSide;
        private ActiveProgramInfo _rightActiveProgramInfo;
        private PairedHis _pairedHis;
        private readonly IHiConfigurationInfoService _hiConfigurationInfoService;
        private readonly ILocator _locator;

        /// <summary>
        /// The info fields are still null here, so every dictionary entry starts as null until a
        /// read, a save or a notification fills it.
        /// </summary>
        public ActiveProgramInfoManager(PairedHis pairedHis, IBleAdapter bleAdapter, IBleAnswerParser bleAnswerParser, IBleNotificationManager bleNotificationManager, IHiConfigurationInfoService hiConfigurationInfoService, ILocator locator)
        {
            _locator = locator;
            _hiConfigurationInfoService = hiConfigurationInfoService;
            _pairedHis = pairedHis;
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;
            _fb4HManager = _locator.Resolve<IFb4HManager>();
            _bleNotificationManager = bleNotificationManager;
            _leftActiveProgramInfoDictionary = new Dictionary<EnumSide, ActiveProgramInfo>();
            _rightActiveProgramInfoDictionary = new Dictionary<EnumSide, ActiveProgramInfo>();
            _activeProgramInfoDictionary = new Dictionary<EnumSide, ActiveProgramInfo>();
            _leftActiveProgramInfoDictionary.Add(EnumSide.Left, _leftActiveProgramInfo);
            _rightActiveProgramInfoDictionary.Add(EnumSide.Right, _rightActiveProgramInfo);
            _activeProgramInfoDictionary.Add(EnumSide.Left, _leftActiveProgramInfo);
            _activeProgramInfoDictionary.Add(EnumSide.Right, _rightActiveProgramInfo);
        }

        /// <summary>
        /// Always returns the same dictionary instance, refreshed from the fields. Callers that
        /// keep a reference will see later changes.
        /// </summary>
        public Dictionary<EnumSide, ActiveProgramInfo> GetLatestActiveProgramInfo()
        {
            _activeProgramInfoDictionary[EnumSide.Left] = _leftActiveProgramInfo;
            _activeProgramInfoDictionary[EnumSide.Right] = _rightActiveProgramInfo;
            return _activeProgramInfoDictionary;
        }

        /// <summary>
        /// Reads the left ear and then the right, one after the other. A missing device leaves that
        /// side's previous value in place. Read failures are logged and give null. Only argument
        /// exceptions are rethrown, wrapped.
        /// </summary>
        public async Task<Dictionary<EnumSide, ActiveProgramInfo>> ReadActiveProgramInfo()
        {
            try
            {
                if (_pairedHis.LeftHi != null)
                {
                    _leftActiveProgramInfo = await ReadActiveProgramInfo(_pairedHis.LeftHi);
                    _leftActiveProgramInfo.Side = EnumSide.Left;
                }
                if (_pairedHis.RightHi != null)
                {
                    _rightActiveProgramInfo = await ReadActiveProgramInfo(_pairedHis.RightHi);
                    if (_rightActiveProgramInfo != null)
                    {
                        _rightActiveProgramInfo.Side = EnumSide.Right;
                    }
                }
            }
            catch (ArgumentNullException e)
            {
                Log.Message("ArgumentNullException occured in ReadActiveProgramInfo()\n" + e.Message + "\n" + e.StackTrace);
                Log.Exception(e);
                throw new Exception("ArgumentNullException occured in ReadActiveProgramInfo", e);
            }
            catch (ArgumentException e)
            {
                Log.Message("ArgumentException occured in ReadActiveProgramInfo()\n" + e.Message + "\n" + e.StackTrace);
                Log.Exception(e);
                throw new Exception("ArgumentException occured in ReadActiveProgramInfo", e);
            }
            return GetLatestActiveProgramInfo();
        }

        /// <summary>
        /// Creates the timer lazily on first use. A second call while it runs restarts the full
        /// 2000 ms window instead of adding another callback.
        /// </summary>
        public void StartActiveProgramInfoTimer()
        {
            if (_timer == null)
            {
                _timer = _locator.CreateInstance<ITimer>();
            }
            if (_timer.IsTimerRunning())
            {
                _timer.RestartTimer(ActiveProgramInfoTimer);
                return;
            }
            _timer.StartTimer(ActiveProgramInfoTimer, ActiveProgramInfoTimerExpired);
        }

        /// <summary>
        /// Returns false for a null device or for any failure while subscribing. The exception is
        /// logged and not rethrown.
        /// </summary>
        public async Task<bool> RegisterActiveProgramInfo(IDevice hi)
        {
            try
            {
                if (hi != null)
                {
                    var service = await _bleAdapter.GetService(hi, CcsServiceUuid);
                    var characteristic = await _bleAdapter.GetCharacteristic(service, ActiveProgFileInfoUuid);
                    await _bleAdapter.StartNotify(characteristic, ActiveProgramInfoNotificationReceived);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Log.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see errors. Failures are only logged.
        /// StopNotify is not awaited.
        /// </summary>
        public async void UnRegisterActiveProgramInfo(IDevice hi)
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
                Log.Exception(e);
            }
        }

        /// <summary>
        /// A missing key leaves that side null. The change event is raised for the left info only,
        /// even when only the right side changed.
        /// </summary>
        public void SaveActiveProgramInfo(Dictionary<EnumSide, ActiveProgramInfo> activeProgramInfos)
        {
            if (activeProgramInfos != null)
            {
                ActiveProgramInfo leftActiveProgramInfo;
                activeProgramInfos.TryGetValue(EnumSide.Left, out leftActiveProgramInfo);
                ActiveProgramInfo rightActiveProgramInfo;
                activeProgramInfos.TryGetValue(EnumSide.Right, out rightActiveProgramInfo);
                _leftActiveProgramInfo = leftActiveProgramInfo;
                _rightActiveProgramInfo = rightActiveProgramInfo;
                OnActiveProgramInfoChanged(_leftActiveProgramInfo);
            }
        }

        private void OnActiveProgramInfoChanged(ActiveProgramInfo activeProgramInfo)
        {
            if (ActiveProgramInfoUpdate != null)
            {
                ActiveProgramInfoUpdate(this, activeProgramInfo);
            }
        }

        public event EventHandler<ActiveProgramInfo> ActiveProgramInfoUpdate;

        /// <summary>
        /// Returns null for a null device or any failure, after logging it.
        /// </summary>
        private async Task<ActiveProgramInfo> ReadActiveProgramInfo(IDevice hi)
        {
            try
            {
                if (hi != null)
                {
                    var service = await _bleAdapter.GetService(hi, CcsServiceUuid);
                    var characteristic = await _bleAdapter.GetCharacteristic(service, ActiveProgFileInfoUuid);
                    var data = await _bleAdapter.Read(characteristic);
                    ActiveProgramInfo activeProgramInfo = _bleAnswerParser.Parse(ActiveProgFileInfoUuid, data);
                    return activeProgramInfo;
                }
                return null;
            }
            catch (Exception e)
            {
                Log.Exception(e);
                return null;
            }
        }

        /// <summary>
        /// Also clears the received flag, so every path that stops the timer ends the current
        /// pairing window.
        /// </summary>
        private void StopActiveProgramInfoTimer()
        {
            if (_timer != null)
            {
                _timer.StopTimer();
            }
            _isNotificationReceived = false;
        }

        /// <summary>
        /// Binaural: if one side is still awaited when the window closes, the UI gets that side's
        /// dictionary. With both flags clear, nothing is sent. Monaural: it reports whichever ear
        /// notified last.
        /// </summary>
        private void ActiveProgramInfoTimerExpired()
        {
            StopActiveProgramInfoTimer();
            if (GetIsBinaural())
            {
                if (!_isWaitingForRightNotification && !_isWaitingForLeftNotification)
                {
                    GetLatestActiveProgramInfo();
                    return;
                }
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
                if (EnumSide.Left == _earSide)
                {
                    _bleNotificationManager.NotifyUi(ActiveProgFileInfoUuid, _leftActiveProgramInfoDictionary);
                    return;
                }
                if (EnumSide.Right == _earSide)
                {
                    _bleNotificationManager.NotifyUi(ActiveProgFileInfoUuid, _rightActiveProgramInfoDictionary);
                }
            }
        }

        private bool GetIsBinaural()
        {
            // HiSide is compared with Equals, so the value is boxed. The result is the same as ==.
            return Equals(_hiConfigurationInfoService.HiSide, EnumSide.Binaural);
        }

        /// <summary>
        /// Runs once per notification from either device. _earSide stays set after this returns,
        /// and the timer expiry later reads it.
        /// </summary>
        private void ActiveProgramInfoNotificationReceived(string characteristicUuid, string hiId, byte[] data)
        {
            try
            {
                // An unknown address gives NotAssigned. The parsed data then goes into neither
                // side and no change event is raised.
                _earSide = GetEarSide(hiId);
                ActiveProgramInfo activeProgramInfo = _bleAnswerParser.Parse(characteristicUuid, data);
                activeProgramInfo.Side = _earSide;
                Log.Message("ActiveProgramInfo Data (Hex) : " + BitConverter.ToString(data));
                InitiateFb4HOperations(_earSide, activeProgramInfo);
                if (GetIsBinaural())
                {
                    // While the window is open, the current side is recorded as received, so the
                    // branch below handles it as the first arrival.
                    if (_timer.IsTimerRunning())
                    {
                        _receivedSide = _earSide;
                    }
                    // This is a first arrival, or a repeat from the same ear. Merging and
                    // notifying happen only when no window is open.
                    if (_receivedSide == EnumSide.NotAssigned || _receivedSide == _earSide)
                    {
                        if (EnumSide.Left == _earSide)
                        {
                            _leftActiveProgramInfo = activeProgramInfo;
                            _leftActiveProgramInfoDictionary[_earSide] = _leftActiveProgramInfo;
                            activeProgramInfo.Side = EnumSide.Left;
                            if (!_timer.IsTimerRunning())
                            {
                                // Needs both sides' info to be non-null. If either side has not
                                // been read yet, this throws and the catch below logs it.
                                MergeActiveInfo();
                                _rightActiveProgramInfoDictionary[_earSide] = _rightActiveProgramInfo;
                                _bleNotificationManager.NotifyUi(characteristicUuid, _leftActiveProgramInfoDictionary);
                            }
                            _isWaitingForRightNotification = true;
                        }
                        else if (EnumSide.Right == _earSide)
                        {
                            _rightActiveProgramInfo = activeProgramInfo;
                            _rightActiveProgramInfoDictionary[_earSide] = _rightActiveProgramInfo;
                            activeProgramInfo.Side = EnumSide.Right;
                            if (!_timer.IsTimerRunning())
                            {
                                MergeActiveInfo();
                                _rightActiveProgramInfoDictionary[_earSide] = _rightActiveProgramInfo;
                                _bleNotificationManager.NotifyUi(characteristicUuid, _rightActiveProgramInfoDictionary);
                            }
                            _isWaitingForLeftNotification = true;
                        }
                        _isNotificationReceived = true;
                    }
                    else if (_receivedSide != _earSide)
                    {
                        if (EnumSide.Left == _earSide)
                        {
                            _leftActiveProgramInfo = activeProgramInfo;
                            _leftActiveProgramInfoDictionary[_earSide] = _leftActiveProgramInfo;
                            _bleNotificationManager.NotifyUi(characteristicUuid, _leftActiveProgramInfoDictionary);
                        }
                        else if (EnumSide.Right == _earSide)
                        {
                            _rightActiveProgramInfo = activeProgramInfo;
                            _rightActiveProgramInfoDictionary[_earSide] = _rightActiveProgramInfo;
                            _bleNotificationManager.NotifyUi(characteristicUuid, _rightActiveProgramInfoDictionary);
                        }
                        _isNotificationReceived = true;
                        _receivedSide = EnumSide.NotAssigned;
                        StopActiveProgramInfoTimer();
                    }
                }
                else
                {
                    if (EnumSide.Left == _earSide)
                    {
                        _leftActiveProgramInfoDictionary[_earSide] = activeProgramInfo;
                        _leftActiveProgramInfo = activeProgramInfo;
                        _bleNotificationManager.NotifyUi(characteristicUuid, _leftActiveProgramInfoDictionary);
                    }
                    else if (EnumSide.Right == _earSide)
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
                Log.Message("AnswerParserException occured in ActiveProgramInfoNotificationReceived()\n" + e.Message + "\n" + e.StackTrace);
                Log.Exception(e);
            }
            // This runs even if parsing threw, so listeners may get the side's previous info, or
            // null.
            if (EnumSide.Left == _earSide)
            {
                OnActiveProgramInfoChanged(_leftActiveProgramInfo);
                return;
            }
            if (EnumSide.Right == _earSide)
            {
                OnActiveProgramInfoChanged(_rightActiveProgramInfo);
            }
        }

        /// <summary>
        /// In binaural mode only the right ear's flag starts the operations, so one update does not
        /// start them twice. The left ear's flag is ignored.
        /// </summary>
        private void InitiateFb4HOperations(EnumSide earSide, ActiveProgramInfo activeProgramInfo)
        {
            if (GetIsBinaural())
            {
                if (earSide == EnumSide.Right && activeProgramInfo.Classifier.Fb4HNewData)
                {
                    Log.Message("Fb4HNewData is true from right HI");
                    _fb4HManager.StartFb4HOperations();
                    return;
                }
            }
            else if (activeProgramInfo.Classifier.Fb4HNewData)
            {
                Log.Message("Fb4HNewData is true from connected HI");
                _fb4HManager.StartFb4HOperations();
            }
        }

        /// <summary>
        /// A null address throws here. The notification handler's catch turns that into a logged
        /// error.
        /// </summary>
        private EnumSide GetEarSide(string hiId)
        {
            if (hiId.Equals(_hiConfigurationInfoService.LeftHiBleAddress))
            {
                return EnumSide.Left;
            }
            if (hiId.Equals(_hiConfigurationInfoService.RightHiBleAddress))
            {
                return EnumSide.Right;
            }
            return EnumSide.NotAssigned;
        }

        /// <summary>
        /// Averages with integer division, which rounds toward zero. For example, 5 and 8 give 6,
        /// and -3 and 0 give -1. Both objects are changed in place, so every dictionary that holds
        /// them sees the averaged values.
        /// </summary>
        private void MergeActiveInfo()
        {
            int leftVcPosition = _leftActiveProgramInfo.UserControl.CurrentVcPosition;
            int rightVcPosition = _rightActiveProgramInfo.UserControl.CurrentVcPosition;
            int mergedVcPosition = (leftVcPosition + rightVcPosition) / 2;
            _leftActiveProgramInfo.UserControl.CurrentVcPosition = mergedVcPosition;
            _rightActiveProgramInfo.UserControl.CurrentVcPosition = mergedVcPosition;
            int leftTinnitusVc = _leftActiveProgramInfo.UserControl.TinnitusVc;
            int rightTinnitusVc = _rightActiveProgramInfo.UserControl.TinnitusVc;
            int mergedTinnitusVc = (leftTinnitusVc + rightTinnitusVc) / 2;
            _leftActiveProgramInfo.UserControl.TinnitusVc = mergedTinnitusVc;
            _rightActiveProgramInfo.UserControl.TinnitusVc = mergedTinnitusVc;
        }
    }
}
