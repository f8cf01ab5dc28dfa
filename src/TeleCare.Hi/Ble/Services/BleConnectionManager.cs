/*
 * Keeps the BLE links to the hearing instruments alive by reacting to connection-state events from
 * the adapter and by retrying pairing. RegisterConnectionChanges routes adapter callbacks into
 * ConnectionStateChanged, which handles each state and then raises BleConnectionStateChanged with
 * the device's side. On a disconnect it saves the latest active program info and reconnects the
 * paired devices. On a connect it starts pairing once the expected number of devices is up. When
 * Bluetooth comes back on it reconnects the stored devices and falls back to a timer-driven
 * TryReconnection loop. RfModeConnected and IntiatePairing share the isPairing flag and
 * retryCount, so connection events that arrive during pairing are ignored.
 */
using System;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Platform.Services;
using Telravio.Platform.Types;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;
using TeleCare.Hi.Services;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Ble.Services
{
    public class BleConnectionManager : IBleConnectionManager
    {

        private const string LogTag = "BleConnectionManager";
        /// <summary>
        /// Retry delays in milliseconds that TryReconnection hands to the timer: 2 s while the app
        /// is in the foreground, 5 s in the background.
        /// </summary>
        private const int ForegroundReconnectionTimerInterval = 2000;
        private const int BackgroundReconnectionTimerInterval = 5000;
        private readonly IActiveProgramInfoManager _activeProgramInfoManager;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBlePairingManager _blePairingManager;
        private readonly PairedHis _pairedHis;
        /// <summary>
        /// Callback used by NotifyConnectionChangeToUi, which invokes it only when it is non-null.
        /// </summary>
        private Action<EnumBleConnectionState> _callbacktoUi;
        /// <summary>
        /// Created fresh by ReconnectHis and reused by TryReconnection to schedule its next
        /// attempt.
        /// </summary>
        private ITimer _timer;
        /// <summary>
        /// Set true around each Pair call in IntiatePairing, so RfModeConnected skips starting
        /// another pairing or registering notifications meanwhile; BluetoothTurnedOff clears it.
        /// </summary>
        private bool isPairing;
        /// <summary>
        /// Pairing attempts left: RfModeConnected resets it to 3 and IntiatePairing decrements it
        /// once per attempt.
        /// </summary>
        private int retryCount;
        private readonly ILocator _locator;
        private readonly IHiConfigurationInfoService _hiConfigurationInfoService;

        public event EventHandler<BleConnectionStateChangedArg> BleConnectionStateChanged;

        private readonly IPlatformInfoService _platformInfoService;

        public BleConnectionManager(IBleAdapter bleAdapter, PairedHis pairedHis, IBlePairingManager blePairingManager, IActiveProgramInfoManager activeProgramInfoManager, ILocator locator, IHiConfigurationInfoService hiConfigurationInfoService, IPlatformInfoService platformInfoService)
        {
            _platformInfoService = platformInfoService;
            _hiConfigurationInfoService = hiConfigurationInfoService;
            _locator = locator;
            _bleAdapter = bleAdapter;
            _blePairingManager = blePairingManager;
            _pairedHis = pairedHis;
            _activeProgramInfoManager = activeProgramInfoManager;
        }

        public void RegisterConnectionChanges()
        {
            _bleAdapter.RegisterConnectionState(ConnectionStateChanged);
        }

        public void UnRegisterConnectionChanges()
        {
            _bleAdapter.UnRegisterConnectionState();
        }

        /// <summary>
        /// Entry point for a manual reconnect: gets a timer from the locator, stops it if it
        /// reports running, then makes one immediate attempt; TryReconnection schedules any later
        /// attempts itself.
        /// </summary>
        public void ReconnectHis()
        {
            _timer = _locator.CreateInstance<ITimer>();

            if (_timer.IsTimerRunning())
            {
                _timer.StopTimer();
            }

            TryReconnection();
        }

        /// <summary>
        /// The state-specific handler runs first, so subscribers to BleConnectionStateChanged are
        /// raised after the internal reactions have been started; the async handlers may still be
        /// awaiting when the event fires.
        /// </summary>
        private void ConnectionStateChanged(IDevice hi, EnumBleConnectionState connectionState)
        {
            switch (connectionState)
            {
                case EnumBleConnectionState.RfModeConnected:
                    RfModeConnected(hi);
                    break;
                case EnumBleConnectionState.RfModeDisconnected:
                    RfDisconneted(hi);
                    break;
                case EnumBleConnectionState.BluetoothTurnedOff:
                    BluetoothTurnedOff();
                    break;
                case EnumBleConnectionState.BluetoothTurnedOn:
                    BluetoothTurnedOn();
                    break;
                case EnumBleConnectionState.AcousticModeFallback:
                    NotifyConnectionChangeToUi(connectionState);
                    break;
            }

            // The side comes from the pairing manager's list of paired devices, not from the
            // configured HiSide.
            var side = _blePairingManager.PairedHis.GetSideForHiDevice(hi);

            OnConnectionStateChanged(connectionState, side);

        }

        private void OnConnectionStateChanged(EnumBleConnectionState state, EnumSide hiSide)
        {
            // Raising is skipped when there are no subscribers.
            if (BleConnectionStateChanged == null) return;

            var e = new BleConnectionStateChangedArg(state, hiSide);
            BleConnectionStateChanged(this, e);
        }

        /// <summary>
        /// Acts only in Rf mode with Bluetooth reported on, and only in the foreground or
        /// background state; otherwise it returns without rescheduling, which ends the retry loop.
        /// As async void, callers do not wait for it, and exceptions from Pair are not returned to
        /// them.
        /// </summary>
        private async void TryReconnection()
        {
            if (_hiConfigurationInfoService.HiCommunicationMode == HiCommunicationMode.Rf && _bleAdapter.GetBleState())
            {
                if (_platformInfoService.ApplicationState == ApplicationState.Foreground)
                {
                    var pairingStatus = await _blePairingManager.Pair();
                    Log.Message("Foreground Reconnection : " + pairingStatus);
                    if (EnumBlePairingStatus.PairingSuccess == pairingStatus)
                    {
                        var connectionState = EnumBleConnectionState.RfModeConnected;
                        NotifyConnectionChangeToUi(connectionState);
                        Log.Message("Foreground Reconnection is successful");
                    }
                    else
                    {
                        Log.Message("Foreground Reconnection failed : " + pairingStatus);
                        Log.Message("Please make sure both HIs are CONNECTED in iOS SETTINGS, in case of  a binaural pair.");
                        // Reschedules itself, so failures repeat every 2000 ms until pairing
                        // succeeds or the mode, Bluetooth or app-state condition stops holding.
                        _timer.StartTimer(ForegroundReconnectionTimerInterval, TryReconnection);
                    }
                }
                else if (_platformInfoService.ApplicationState == ApplicationState.Background)
                {
                    var pairingStatus = await _blePairingManager.Pair();
                    Log.Message("Background Reconnection : " + pairingStatus);
                    if (EnumBlePairingStatus.PairingSuccess == pairingStatus)
                    {
                        var connectionState = EnumBleConnectionState.RfModeConnected;
                        NotifyConnectionChangeToUi(connectionState);
                        Log.Message("Background Reconnection is successful");
                    }
                    else
                    {
                        Log.Message("Background Reconnection failed");
                        // Same self-rescheduling as the foreground branch, at the slower 5000 ms
                        // interval.
                        _timer.StartTimer(BackgroundReconnectionTimerInterval, TryReconnection);
                    }
                }
            }
        }

        /// <summary>
        /// Clearing isPairing lets a later RfModeConnected start pairing again after the radio
        /// comes back.
        /// </summary>
        private void BluetoothTurnedOff()
        {
            isPairing = false;

            var connectionState = EnumBleConnectionState.RfModeDisconnected;

            var activeProgramInfo = _activeProgramInfoManager.GetLatestActiveProgramInfo();
            // Only a non-null, non-empty result is saved, so an empty read does not overwrite
            // program info stored earlier.
            if (null != activeProgramInfo && activeProgramInfo.Count > 0)
            {
                _activeProgramInfoManager.SaveActiveProgramInfo(activeProgramInfo);
            }

            NotifyConnectionChangeToUi(connectionState);
        }

        /// <summary>
        /// Reconnects the stored devices for the configured side. For Both, one success is enough:
        /// left false and right true gives true, and no retry follows. Only when nothing connected
        /// does it fall back to TryReconnection, including when the needed device is null.
        /// </summary>
        private async void BluetoothTurnedOn()
        {
            var isConnectionSuccess = false;
            var hiSide = _hiConfigurationInfoService.HiSide;

            if (hiSide == EnumSide.Both)
            {
                if (_pairedHis.LeftHi != null)
                {
                    isConnectionSuccess = await _bleAdapter.Connect(_pairedHis.LeftHi);
                }

                if (_pairedHis.RightHi != null)
                {
                    var rightHiConnectionStatus = await _bleAdapter.Connect(_pairedHis.RightHi);
                    isConnectionSuccess = isConnectionSuccess || rightHiConnectionStatus;
                }
            }
            else if ((hiSide == EnumSide.Left) && (_pairedHis.LeftHi != null))
            {
                isConnectionSuccess = await _bleAdapter.Connect(_pairedHis.LeftHi);
            }
            else if ((hiSide == EnumSide.Right) && (_pairedHis.RightHi != null))
            {
                isConnectionSuccess = await _bleAdapter.Connect(_pairedHis.RightHi);
            }

            if (!isConnectionSuccess)
            {
                TryReconnection();
            }
        }

        /// <summary>
        /// For a binaural pair, losing either side also disconnects the other, so both are then
        /// reconnected together.
        /// </summary>
        private void RfDisconneted(IDevice hi)
        {
            EnumBleConnectionState connectionState = EnumBleConnectionState.RfModeDisconnected;

            var isBinaural = _hiConfigurationInfoService.HiSide == EnumSide.Both;

            if (isBinaural)
            {
                if (hi.Equals(_pairedHis.LeftHi))
                {
                    _bleAdapter.Disconnect(_pairedHis.RightHi);
                }
                else if (hi.Equals(_pairedHis.RightHi))
                {
                    _bleAdapter.Disconnect(_pairedHis.LeftHi);
                }
            }

            // The program info is saved before the reconnect attempts start.
            var activeProgramInfo = _activeProgramInfoManager.GetLatestActiveProgramInfo();
            if (null != activeProgramInfo && activeProgramInfo.Count > 0)
            {
                _activeProgramInfoManager.SaveActiveProgramInfo(activeProgramInfo);
            }

            // The Connect calls are not awaited, so reconnection goes on in the background while
            // the UI is told about the disconnect at once.
            if (isBinaural)
            {
                if (_pairedHis.LeftHi != null)
                {
                    _bleAdapter.Connect(_pairedHis.LeftHi);
                }
                if (_pairedHis.RightHi != null)
                {
                    _bleAdapter.Connect(_pairedHis.RightHi);
                }
            }
            else
            {

                if (hi != null)
                {
                    _bleAdapter.Connect(hi);
                }
            }

            // notify that the connection is disconnected... 
            NotifyConnectionChangeToUi(connectionState);
        }

        /// <summary>
        /// Starts pairing only when all expected devices are up: 2 connected for binaural, 1 for a
        /// single side. For example, the first ear of a binaural pair gives a count of 1 and no
        /// pairing, and the second gives 2 and pairing starts. Program-info and notification
        /// registration happen for every connected device while not pairing.
        /// </summary>
        private void RfModeConnected(IDevice hi)
        {
            // Resets the budget to three attempts before any pairing this event may start.
            retryCount = 3;
            Log.Message("RfModeConnected");

            Log.Message(" isPairing flag : " + isPairing);
            if (!isPairing)
            {
                var connectedDeviceList = _bleAdapter.GetConnectedDevices();

                if (null != connectedDeviceList && connectedDeviceList.Count > 0)
                {
                    var connectedDevices = connectedDeviceList.Count;

                    var isBinaural = _hiConfigurationInfoService.HiSide == EnumSide.Both;
                    if (isBinaural && 2 == connectedDevices)
                    {
                        IntiatePairing();
                    }
                    else if (!isBinaural && 1 == connectedDevices)
                    {
                        IntiatePairing();
                    }
                }

                _activeProgramInfoManager.RegisterActiveProgramInfo(hi);

                //Register for notification which will get the program infos from HIs to get history data...
                var readWriteCharacteristicsCommunicationService = _locator.Resolve<IDataFetchingService>();
                readWriteCharacteristicsCommunicationService.RegisterFb4HNotification(hi);

            }
        }


        /// <summary>
        /// Tries up to retryCount times, pausing 1500 ms after each failed attempt. With retryCount
        /// 3 and every attempt failing, there are 3 attempts and 3 pauses, the last one after the
        /// final attempt, and the counter ends at 0. The loop also stops once the mode reads Rf.
        /// Success switches the mode to Rf and reports RfModeConnected; otherwise
        /// AcousticModeFallback is reported.
        /// </summary>
        private async void IntiatePairing()
        {
            var callBackConnectionState = EnumBleConnectionState.AcousticModeFallback;
            EnumBlePairingStatus pairingStatus;

            do
            {
                isPairing = true;
                pairingStatus = await _blePairingManager.Pair();
                isPairing = false;

                if (EnumBlePairingStatus.PairingSuccess != pairingStatus)
                {
                    // With ConfigureAwait(false), code after the delay, including the final
                    // notification, may continue on a thread-pool thread.
                    await Task.Delay(1500).ConfigureAwait(false);
                }

                retryCount--;
            }
            while (EnumBlePairingStatus.PairingSuccess != pairingStatus && retryCount > 0 && _hiConfigurationInfoService.HiCommunicationMode != HiCommunicationMode.Rf);

            if (EnumBlePairingStatus.PairingSuccess == pairingStatus)
            {
                _hiConfigurationInfoService.HiCommunicationMode = HiCommunicationMode.Rf;
                callBackConnectionState = EnumBleConnectionState.RfModeConnected;
            }

            NotifyConnectionChangeToUi(callBackConnectionState);
        }

        /// <summary>
        /// Does nothing when no callback is set.
        /// </summary>
        private void NotifyConnectionChangeToUi(EnumBleConnectionState connectionState)
        {
            if (null != _callbacktoUi)
            {
                _callbacktoUi(connectionState);
            }
        }


    }
}
