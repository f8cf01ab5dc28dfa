/*
 * Turns BLE adapter connection events into pairing, reconnection and UI notifications for the left
 * and right devices. RegisterConnectionChanges hooks ConnectionStateChanged into the adapter,
 * which dispatches each state to a handler. On a lost link the handlers stop AAD and save the
 * latest active program info; after a successful pairing they start AAD. Each handler reports the
 * resulting state through IBleConnectionCallback.ConnectionChanged. Which devices to connect, and
 * how many must be up before pairing, follow the side configured in IHiConfigurationInfoService.
 * Timer-driven retries and reconnect-after-drop run only on iOS; on other platforms a lost link is
 * reported but not reconnected here.
 */
using System;
using System.Threading.Tasks;
using Telravio.Core.MVVM;
using Telravio.Platform.Services;
using Telravio.Platform.Types;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Services
{
    public class BluetoothConnectionService
    {
        private readonly IAadManager _aadManager;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleConnectionCallback _bleConnectionCallback;
        private readonly IBlePairingManager _blePairingManager;
        private readonly IActiveProgramInfoManager _activeProgramInfoManager;
        private readonly IPlatformInfoService _platformInfoService;
        private readonly IHiConfigurationInfoService _hiConfigurationInfoService;
        private readonly ILocator _locator;
        private ITimer _timer;

        /// <summary>
        /// Delays handed to ITimer.StartTimer before TryReconnection runs again after a failed
        /// pairing; the background delay is longer.
        /// </summary>
        private const int ForegroundReconnectionTimerInterval = 2;
        private const int BackgroundReconnectionTimerInterval = 5;

        /// <summary>
        /// Attempts left in IntiatePairing: RfModeConnected resets it to 3 and each Pair attempt
        /// decrements it.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// True only while IntiatePairing awaits Pair, so connection events arriving meanwhile
        /// don't start a second pairing loop. BluetoothTurnedOff clears it.
        /// </summary>
        private bool isPairing;

        private readonly PairedHis _pairedHis;
        Action<EnumBleConnectionState> _callbacktoUi;
        Action _oneHiDisconnectedCallbackToUi;

        public BluetoothConnectionService(IBleAdapter bleAdapter, IBlePairingManager blePairingManager, PairedHis pairedHis, IBleConnectionCallback bleConnectionCallback, IAadManager aadManager, IActiveProgramInfoManager activeProgramInfoManager, IPlatformInfoService platformInfoService, IHiConfigurationInfoService hiConfigurationInfoService, ILocator locator)
        {
            _hiConfigurationInfoService = hiConfigurationInfoService;
            _locator = locator;
            _platformInfoService = platformInfoService;
            _bleAdapter = bleAdapter;
            _blePairingManager = blePairingManager;
            _pairedHis = pairedHis;
            _bleConnectionCallback = bleConnectionCallback;
            _aadManager = aadManager;
            _activeProgramInfoManager = activeProgramInfoManager;
        }

        /// <summary>
        /// Must run before any connection event can be handled, since this is where
        /// ConnectionStateChanged is registered with the adapter.
        /// </summary>
        public void RegisterConnectionChanges()
        {
            _callbacktoUi = _bleConnectionCallback.ConnectionChanged;
            _oneHiDisconnectedCallbackToUi = _bleConnectionCallback.OneHiDisconnected;
            _bleAdapter.RegisterConnectionState(ConnectionStateChanged);
        }

        public void UnRegisterConnectionChanges()
        {
            _bleAdapter.UnRegisterConnectionState();
        }

        /// <summary>
        /// States other than the five listed are ignored; AcousticModeFallback is passed straight
        /// to the UI.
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
        }

        /// <summary>
        /// Does nothing off iOS. The timer from the locator is stopped if it is already running,
        /// then a first attempt is made. The HandlePairing methods later reuse this _timer to
        /// schedule retries.
        /// </summary>
        public void ReconnectHis()
        {
            if (GetNotOniOsPlatform())
            {
                return;
            }

            _timer = _locator.CreateInstance<ITimer>();

            if (_timer.IsTimerRunning())
            {
                _timer.StopTimer();
            }
          
            TryReconnection();
        }

        private bool GetNotOniOsPlatform()
        {
            return !Equals(_platformInfoService.ExecutingPlatform, ExecutingPlatform.iOS);
        }


        /// <summary>
        /// Also serves as the timer callback, so retries continue until one of these holds: pairing
        /// succeeds, pairing becomes unavailable, BLE is off, or the app is in a state other than
        /// Active or Background. At that point no further timer is started.
        /// </summary>
        private void TryReconnection()
        {
            if (!_hiConfigurationInfoService.IsBluetoothPairingAvailable() || !_bleAdapter.GetBleState())
            {
                return;
            }

            switch (_platformInfoService.ApplicationState)
            {
                case ApplicationState.Active:
                    HandlePairingForAppInForeground();
                    break;
                case ApplicationState.Background:
                    HandlePairingForAppInBackground();
                    break;
            }
        }

        /// <summary>
        /// Relies on the _timer assigned in ReconnectHis. On success AAD starts before the UI hears
        /// RfModeConnected. On any other status, TryReconnection is scheduled after the foreground
        /// interval.
        /// </summary>
        private async void HandlePairingForAppInForeground()
        {
            var pairingResult = await _blePairingManager.Pair();

            if (EnumBlePairingStatus.PairingSuccess == pairingResult)
            {
                var state = EnumBleConnectionState.RfModeConnected;
     
                _aadManager.StartAad();

                NotifyConnectionChangeToUi(state);
            }
            else
            {
                _timer.StartTimer(ForegroundReconnectionTimerInterval, TryReconnection);
            }
        }

        /// <summary>
        /// Same as the foreground path, except that a failure waits the longer background interval.
        /// </summary>
        private async void HandlePairingForAppInBackground()
        {
            var pairingResult = await _blePairingManager.Pair();

            if (EnumBlePairingStatus.PairingSuccess == pairingResult)
            {
                var state = EnumBleConnectionState.RfModeConnected;

                _aadManager.StartAad();

                NotifyConnectionChangeToUi(state);
            }
            else
            {
                _timer.StartTimer(BackgroundReconnectionTimerInterval, TryReconnection);
            }
        }

        /// <summary>
        /// Clears the pairing flag first so a later RfModeConnected can pair again. The UI is told
        /// only when acoustic pairing exists, as AcousticModeFallback; otherwise the drop is not
        /// reported.
        /// </summary>
        private void BluetoothTurnedOff()
        {
            isPairing = false;

            var connectionState = EnumBleConnectionState.RfModeDisconnected;
            _aadManager.StopAad();
            _activeProgramInfoManager.SaveActiveProgramInfo(_activeProgramInfoManager.GetLatestActiveProgramInfo());
            if (_hiConfigurationInfoService.IsAccusticallyPaired())
            {
                connectionState = EnumBleConnectionState.AcousticModeFallback;
                NotifyConnectionChangeToUi(connectionState);
            }
        }

        /// <summary>
        /// iOS only. In Both mode both slots are connected without a null check. In Left or Right
        /// mode only that slot is connected, and only if it is set. None connects nothing.
        /// </summary>
        private void BluetoothTurnedOn()
        {
            if (GetNotOniOsPlatform())
            {
                return;
            }

            var hiSideMode = GetHiSideMode();

            if (IsConnectedToBothHis())
            {
                _bleAdapter.Connect(_pairedHis.LeftHi);
                _bleAdapter.Connect(_pairedHis.RightHi);
            }
            else
            {
                if (Equals(hiSideMode, EnumSide.Left))
                {
                    if (_pairedHis.LeftHi != null)
                    {
                        _bleAdapter.Connect(_pairedHis.LeftHi);
                    }
                }
                if (Equals(hiSideMode, EnumSide.Right))
                {
                    if (_pairedHis.RightHi != null)
                    {
                        _bleAdapter.Connect(_pairedHis.RightHi);
                    }
                }
            }
        }


        private bool IsConnectedToBothHis()
        {
            return Equals(GetHiSideMode(), EnumSide.Both);
        }

        private EnumSide GetHiSideMode()
        {
            return _hiConfigurationInfoService.HiSide;
        }


        /// <summary>
        /// Example in Both mode: the left device drops, so the right one is disconnected to keep
        /// the pair in step, AAD stops and the program info is saved. On iOS both are then
        /// reconnected. The UI receives RfModeDisconnected, or AcousticModeFallback when acoustic
        /// pairing exists.
        /// </summary>
        private void RfDisconneted(IDevice hi)
        {
            var connectionState = EnumBleConnectionState.RfModeDisconnected;
            var twoHisConnected = IsConnectedToBothHis();
            if (twoHisConnected)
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
            _aadManager.StopAad();
            _activeProgramInfoManager.SaveActiveProgramInfo(_activeProgramInfoManager.GetLatestActiveProgramInfo());


            if (_hiConfigurationInfoService.IsAccusticallyPaired())
            {
                connectionState = EnumBleConnectionState.AcousticModeFallback;
            }

            // On other platforms the UI is notified of the drop and this returns before
            // reconnecting.
            if (GetNotOniOsPlatform())
            {
                NotifyConnectionChangeToUi(connectionState);
                return;
            }

            // On iOS a single-side setup reconnects only the device that dropped.
            if (twoHisConnected)
            {
                _bleAdapter.Connect(_pairedHis.LeftHi);
                _bleAdapter.Connect(_pairedHis.RightHi);
            }
            else
            {
                _bleAdapter.Connect(hi);
            }


            NotifyConnectionChangeToUi(connectionState);
        }


        /// <summary>
        /// Pairing starts only when the connected count matches the side mode: Both needs 2
        /// devices, and any other mode needs exactly 1. So in Both mode the first connection (count
        /// 1) does nothing and the second (count 2) starts pairing. The retry budget is reset on
        /// every event, even while a pairing loop runs.
        /// </summary>
        private void RfModeConnected(IDevice hi)
        {
            retryCount = 3;
            if (!isPairing)
            {
                var connectedDevices = _bleAdapter.GetConnectedDevices();

                if (connectedDevices != null && connectedDevices.Count > 0)
                {
                    var noOfHisConnected = connectedDevices.Count;

                    bool twoHisConnected = IsConnectedToBothHis();

                    if (twoHisConnected && noOfHisConnected == 2)
                    {
                        IntiatePairing();
                    }
                    else if (!twoHisConnected && noOfHisConnected == 1)
                    {
                        IntiatePairing();
                    }
                }
            }
        }

        /// <summary>
        /// With retryCount at 3 and every attempt failing, Pair runs three times and each failure
        /// waits 1500 ms, including the last. The UI then gets AcousticModeFallback. A success ends
        /// the loop, starts AAD and reports RfModeConnected.
        /// </summary>
        private async Task IntiatePairing()
        {
            EnumBlePairingStatus eStatus = EnumBlePairingStatus.PairingFailed;
            EnumBleConnectionState eConnectedState = EnumBleConnectionState.AcousticModeFallback;
            do
            {
                isPairing = true;
                eStatus = await _blePairingManager.Pair();
                isPairing = false;

                if (EnumBlePairingStatus.PairingSuccess != eStatus)
                {
                    // ConfigureAwait(false) lets the rest of this method, including the UI
                    // notification, resume off the original synchronization context.
                    await Task.Delay(1500).ConfigureAwait(false);
                }
                retryCount--;
            } while (EnumBlePairingStatus.PairingSuccess != eStatus && retryCount > 0);


            if (EnumBlePairingStatus.PairingSuccess == eStatus)
            {
                eConnectedState = EnumBleConnectionState.RfModeConnected;
                _aadManager.StartAad();
            }

            NotifyConnectionChangeToUi(eConnectedState);

        }

        /// <summary>
        /// The handler is re-read from IBleConnectionCallback on every call, so a handler swapped
        /// after registration is used. When the handler is null, the state is not delivered.
        /// </summary>
        private void NotifyConnectionChangeToUi(EnumBleConnectionState connectionState)
        {
            _callbacktoUi = _bleConnectionCallback.ConnectionChanged;
            if (_callbacktoUi != null)
            {
                _callbacktoUi(connectionState);
            }
        }


    }
}
