/*
 * Reacts to Bluetooth LE connection events for the left and right devices held in PairedHis and
 * moves the app between acoustic (AcMode) and RF (RfMode) operation. RegisterConnectionChanges
 * hands ConnectionStateChanged to the adapter, which dispatches to the handlers for connect,
 * disconnect, Bluetooth off and Bluetooth on. Losing the link while in RfMode unregisters
 * notifications, saves the latest active program info, stops AAD and falls back to AcMode when
 * acoustic pairing was done. Regaining it leads to pairing through IBlePairingManager, retried
 * either by the IntiatePairing loop or by the timer-driven TryReconnection, which depends on
 * ReconnectHis having resolved _timer. The _isPairing flag, _retryCount and AppMode are shared
 * between these paths, and resolved IBleConnectionCallback instances receive every state change.
 */
namespace BluetoothLE.Core.BusinessLayer.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Autofac;

    using BluetoothLE.Core.BusinessLayer.Manager;
    using BluetoothLE.Core.BusinessLayer.PairingManager;

    using Foundation.Core.BusinessLayer.Configuration;
    using Foundation.Core.BusinessLayer.DBManager;
    using Foundation.Core.BusinessLayer.Logger;
    using Foundation.Core.BusinessLayer.Utilities;

    using Plugin.BLE.Abstractions.Contracts;

    /// <summary>
    /// Implements <see cref="IBleConnectionManager"/>
    /// </summary>
    public class BleConnectionManager : IBleConnectionManager
    {
        #region Fields

        /// <summary>
        /// connection timeout value
        /// </summary>
        private const int ConnectionTimeout = 20000;

        /// <summary>
        /// Stopped whenever the RF link is torn down and started again when TryReconnection pairs
        /// successfully.
        /// </summary>
        private readonly IAadManager _aadManager;

        /// <summary>
        /// Read and persisted before an RF teardown, so the latest active program info outlives the
        /// connection.
        /// </summary>
        private readonly IActiveProgramInfoManager _activeProgramInfoManager;

        /// <summary>
        /// The BLE adapter
        /// </summary>
        private readonly IBleAdapter _bleAdapter;

        /// <summary>
        /// The BLE notification manager
        /// </summary>
        private readonly IBleNotificationManager _bleNotificationManager;

        /// <summary>
        /// The BLE pairing manager
        /// </summary>
        private readonly IBlePairingManager _blePairingManager;

        /// <summary>
        /// The configuration manager
        /// </summary>
        private readonly IFoundationConfigurationManager _configurationManager;

        /// <summary>
        /// The log tag
        /// </summary>
        private const string LogTag = "BleConnectionManager";

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// The paired his
        /// </summary>
        private readonly PairedHis _pairedHis;

        /// <summary>
        /// Filled in by ResolveContainerObjects only when the container has a registration;
        /// otherwise it stays null.
        /// </summary>
        private IAndroidPairingManager _androidPairingManager;

        /// <summary>
        /// In milliseconds; used both as the settle delay in BluetoothTurnedOn and as the retry
        /// period of foreground TryReconnection.
        /// </summary>
        private const int ForegroundReconnectionTimerInterval = 2000;
        /// <summary>
        /// In milliseconds; retry period of TryReconnection while the app is in the background.
        /// </summary>
        private const int BackgroundReconnectionTimerInterval = 5000;

        /// <summary>
        /// Serializes BluetoothTurnedOff and RfDisconneted so their teardown of notifications,
        /// program info and AppMode never interleaves.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// The BLE connection callbacks
        /// </summary>
        private IEnumerable<IBleConnectionCallback> _bleConnectionCallbacks;

        /// <summary>
        /// True while IntiatePairing runs; RfModeConnected skips its reconnection handling while it
        /// is set, and BluetoothTurnedOff clears it.
        /// </summary>
        private bool _isPairing;

        /// <summary>
        /// The retry count
        /// </summary>
        private int _retryCount;

        /// <summary>
        /// The timer
        /// </summary>
        private ITimer _timer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BleConnectionManager" /> class.
        /// </summary>
        /// <param name="bleAdapter">The BLE adapter.</param>
        /// <param name="pairedHis"></param>
        /// <param name="blePairingManager">The BLE pairing manager.</param>
        /// <param name="configurationManager">The configuration manager.</param>
        /// <param name="aadManager"></param>
        /// <param name="activeProgramInfoManager"></param>
        /// <param name="logger">The logger.</param>
        /// <param name="bleNotificationManager"></param>
        public BleConnectionManager(
            IBleAdapter bleAdapter, 
            PairedHis pairedHis, 
            IBlePairingManager blePairingManager, 
            IFoundationConfigurationManager configurationManager, 
            IAadManager aadManager, 
            IActiveProgramInfoManager activeProgramInfoManager, 
            ILogger logger, 
            IBleNotificationManager bleNotificationManager)
        {
            this._bleAdapter = bleAdapter;
            this._blePairingManager = blePairingManager;
            this._pairedHis = pairedHis;
            this._configurationManager = configurationManager;
            this._aadManager = aadManager;
            this._activeProgramInfoManager = activeProgramInfoManager;
            this._logger = logger;
            this._bleNotificationManager = bleNotificationManager;
            // Optional collaborators come from the Autofac container rather than the constructor,
            // so a missing registration leaves the field null instead of failing construction.
            this.ResolveContainerObjects();
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Reconnect hi if any hi is left in paired /reconnection state..
        /// </summary>
        public void ReconnectHis()
        {
            // The timer resolved here stays in _timer after the scope closes and is the one
            // TryReconnection later schedules its retries on.
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                this._timer = scope.Resolve<ITimer>();
            }
            
            // Stopping a running schedule first means this call starts one fresh attempt instead
            // of adding a second retry chain.
            if (this._timer.IsTimerRunning())
            {
                this._timer.StopTimer();
            }

            // Does nothing unless the app is in AcMode, the device is marked as being in RF state
            // and Bluetooth is on.
            this.TryReconnection();
        }

        /// <summary>
        /// To register for connection state
        /// </summary>
        /// <param name="connectedHis">The connected his.</param>
        /// <param name="isRegistrationRequired">if set to <c>true</c> [is registration required].</param>
        public void RegisterConnectionChanges(IList<IDevice> connectedHis = null, bool isRegistrationRequired = false)
        {
            // When false nothing is registered; connectedHis is not used by this method.
            if (isRegistrationRequired)
            {
                // Every adapter connection event is routed through ConnectionStateChanged.
                this._bleAdapter.RegisterConnectionState(this.ConnectionStateChanged);
            }
        }

        /// <summary>
        /// To unregister connection state changes
        /// </summary>
        public void UnRegisterConnectionChanges()
        {
            this._bleAdapter.UnRegisterConnectionState();
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Handles the adapter reporting Bluetooth off; in AcMode or FirmwareUpdate only the
        /// pairing flag is reset.
        /// </summary>
        private void BluetoothTurnedOff()
        {
            // Cleared outside the lock so a later connect event is not treated as part of a
            // pairing that Bluetooth loss has cut off.
            this._isPairing = false;
            lock (this._lockObject)
            {
                if (this._configurationManager.AppMode == EnumAppMode.RfMode)
                {
                    this._bleNotificationManager.UnRegisterNotifications();
                    var activeProgamInfo = this._activeProgramInfoManager.GetLatestActiveProgramInfo();
                    // A null or empty result leaves the stored program info unchanged.
                    if (activeProgamInfo != null && activeProgamInfo.Count > 0)
                    {
                        this._activeProgramInfoManager.SaveActiveProgramInfo(activeProgamInfo);    
                    }
                    this._aadManager.StopAad();    

                    // close connection for Android                    
                    if (AppData.ApplicationPlatform == EnumPlatform.Android)
                    {
                        // Android additionally closes the connections to both paired devices, each
                        // only if it is non-null.
                        this.DisconnectHis();
                    }

                    // Without a finished acoustic pairing AppMode remains RfMode after the
                    // teardown and no fallback is reported.
                    if (this._configurationManager.IsAcousticPairingDone)
                    {
                        this._configurationManager.AppMode = EnumAppMode.AcMode;
                        this.NotifyConnectionChangeToUi(EnumBleConnectionState.AcousticModeFallback);
                    }               
                }   
            }
        }

        /// <summary>
        /// Either side may be null, as in a single-device pairing, and is then skipped.
        /// </summary>
        private void DisconnectHis()
        {
            if (this._pairedHis.LeftHi != null)
            {
                this._bleAdapter.Disconnect(this._pairedHis.LeftHi);
            }

            if (this._pairedHis.RightHi != null)
            {
                this._bleAdapter.Disconnect(this._pairedHis.RightHi);
            }
        }

        /// <summary>
        /// Handles Bluetooth being switched back on; during a firmware update it does nothing.
        /// </summary>
        private async void BluetoothTurnedOn()
        {
            if (this._configurationManager.AppMode != EnumAppMode.FirmwareUpdate)
            {
                // Waits the 2000 ms foreground interval before connecting.
                await Task.Delay(ForegroundReconnectionTimerInterval).ConfigureAwait(false);
                try
                {
                    //open connection for ANDROID
                    if (AppData.ApplicationPlatform == EnumPlatform.Android)
                    {
                        // Binaural: both sides are tried and the result is true if either
                        // connects; the non-short-circuit or still runs the right connect after a
                        // left success. Example: left false, right true gives true, so
                        // TryReconnection is skipped.
                        bool isConnectionSuccess = false;
                        if (this._configurationManager.IsBinuaralPairing)
                        {
                            if (this._pairedHis.LeftHi != null)
                            {
                                isConnectionSuccess = await this._bleAdapter.Connect(this._pairedHis.LeftHi, false);
                            }
                            if (this._pairedHis.RightHi != null)
                            {
                                isConnectionSuccess = isConnectionSuccess | await this._bleAdapter.Connect(this._pairedHis.RightHi, false);
                            }
                        }
                        else
                        {
                            // Single device: only the side stored in PairedHiSide is tried; a null
                            // device for that side leaves the result false.
                            if (this._configurationManager.PairedHiSide == EnumEarSide.Left)
                            {
                                if (this._pairedHis.LeftHi != null)
                                {
                                    isConnectionSuccess = await this._bleAdapter.Connect(this._pairedHis.LeftHi, false);
                                }
                            }
                            if (this._configurationManager.PairedHiSide == EnumEarSide.Right)
                            {
                                if (this._pairedHis.RightHi != null)
                                {
                                    isConnectionSuccess = await this._bleAdapter.Connect(this._pairedHis.RightHi, false);
                                }
                            }
                        }

                        // Any failure hands over to the timer-driven TryReconnection.
                        if (!isConnectionSuccess)
                        {
                            this.TryReconnection();
                        }
                    }
                    else
                    {
                        // On other platforms pairing starts directly without a connect step; it is
                        // not awaited and reports its own failures through notifications.
                        this.IntiatePairing();
                    }
                }
                catch (Exception exception)
                {
                    // Reached when a connect call throws; the UI gets OnHiReConnectionFailed and
                    // the stack trace goes to the file log.
                    this._logger.Log(LogTag, "Bluetooth Tunred On - catch exception - OnHiReConnectionFailed");
                    this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                    this._logger.File(LogTag, "Exception with in auto reconnection");
                    this._logger.File(LogTag, exception.StackTrace);
                }
            }
        }

        /// <summary>
        /// Connections the state changed.
        /// </summary>
        /// <param name="hi">The hi.</param>
        /// <param name="connectionState">State of the connection.</param>
        private void ConnectionStateChanged(IDevice hi, EnumBleConnectionState connectionState)
        {
            // States other than these four are ignored.
            switch (connectionState)
            {
                case EnumBleConnectionState.RfModeConnected:
                    this.RfModeConnected(hi);
                    break;
                case EnumBleConnectionState.RfModeDisconnected:
                    this.RfDisconneted(hi);
                    break;
                case EnumBleConnectionState.BluetoothTurnedOff:
                    this.BluetoothTurnedOff();
                    break;
                case EnumBleConnectionState.BluetoothTurnedOn:
                    this.BluetoothTurnedOn();
                    break;
            }
        }

        /// <summary>
        /// Connects the specified device.
        /// </summary>
        /// <param name="device">The device.</param>
        private async void Connect(IDevice device)
        {
            // Being async void, callers continue before the outcome is known; both a false result
            // and an exception report OnHiReConnectionFailed. The attempt is bounded by
            // ConnectionTimeout, 20000 ms.
            try
            {
                bool isConnectionSuccess = await this._bleAdapter.ConnectWithTimeout(
                        device,
                        ConnectionTimeout);
                if (!isConnectionSuccess)
                {
                    this._logger.Log(LogTag, "RfModeConnected - catch exception - OnHiReConnectionFailed");
                    this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                    this._logger.File(LogTag, "Exception with in auto reconnection");
                }
            }
            catch (Exception exception)
            {
                this._logger.Log(LogTag, "RfModeConnected - catch exception - OnHiReConnectionFailed");
                this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                this._logger.File(LogTag, "Exception with in auto reconnection");
                this._logger.File(LogTag, exception.StackTrace);
            }
        }

        /// <summary>
        /// RF disconnection States the changed.
        /// </summary>
        /// <param name="hi">The hi.</param>
        private void RfDisconneted(IDevice hi)
        {
            lock (this._lockObject)
            {  
                this._logger.Log(LogTag, "RfModeDisConnected");
                // During a firmware update every disconnect event is ignored.
                if (this._configurationManager.AppMode != EnumAppMode.FirmwareUpdate)
                {
                    // Records which side dropped; it stays Both in single-device mode or when the
                    // device matches neither paired side.
                    var leftSide = EnumEarSide.Both;
                    if (this._configurationManager.IsBinuaralPairing)
                    {
                        // In a binaural pair, losing one side also disconnects the other so both
                        // come back together.
                        if (hi.Equals(this._pairedHis.LeftHi))
                        {
                            leftSide = EnumEarSide.Left;
                            this._bleAdapter.Disconnect(this._pairedHis.RightHi);
                        }
                        else if (hi.Equals(this._pairedHis.RightHi))
                        {
                            leftSide = EnumEarSide.Right;
                            this._bleAdapter.Disconnect(this._pairedHis.LeftHi);
                        }
                    }
                    // Same teardown as BluetoothTurnedOff, applied only when the app was in
                    // RfMode.
                    if (this._configurationManager.AppMode == EnumAppMode.RfMode)
                    {
                        this._bleNotificationManager.UnRegisterNotifications();
                        var activeProgamInfo = this._activeProgramInfoManager.GetLatestActiveProgramInfo();
                        if (activeProgamInfo != null && activeProgamInfo.Count > 0)
                        {
                            this._activeProgramInfoManager.SaveActiveProgramInfo(activeProgamInfo);
                        }
                        this._aadManager.StopAad();
                        if (this._configurationManager.IsAcousticPairingDone)
                        {
                            this._configurationManager.AppMode = EnumAppMode.AcMode;
                            this.NotifyConnectionChangeToUi(EnumBleConnectionState.AcousticModeFallback);
                        }
                        // A side-specific notice is sent only when Bluetooth is still on, RF state
                        // is set and the side is known. Example: in binaural mode the left device
                        // drops with Bluetooth on, giving AcousticModeFallback (if acoustic
                        // pairing was done) and then LeftHiDisconnected.
                        if (this._bleAdapter.GetBleState() && this._configurationManager.IsHiInRfState && 
                            leftSide != EnumEarSide.Both)
                        {
                            if (leftSide == EnumEarSide.Left)
                            {
                                this.NotifyConnectionChangeToUi(EnumBleConnectionState.LeftHiDisconnected);
                            }
                            else if (leftSide == EnumEarSide.Right)
                            {
                                this.NotifyConnectionChangeToUi(EnumBleConnectionState.RightHiDisconnected);
                            }
                        }
                    }
                    
                    // On Android reconnection is requested at once: both paired devices in
                    // binaural mode, otherwise the device that dropped.
                    if (AppData.ApplicationPlatform == EnumPlatform.Android)
                    {
                        try
                        {
                            if (this._configurationManager.IsBinuaralPairing)
                            {
                                if (this._pairedHis.LeftHi != null)
                                {
                                    this._bleAdapter.Connect(this._pairedHis.LeftHi, false);
                                }

                                if (this._pairedHis.RightHi != null)
                                {
                                    this._bleAdapter.Connect(this._pairedHis.RightHi, false);
                                }
                            }
                            else if(hi != null)
                            {
                                this._bleAdapter.Connect(hi, false);
                            }
                        }
                        catch (Exception exception)
                        {
                            // Any exception from the connect requests is reported as
                            // OnHiReConnectionFailed and logged.
                            this._logger.Log(LogTag, "RfDisConnected - catch exception - OnHiReConnectionFailed");
                            this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                            this._logger.File(LogTag, "Exception with in auto reconnection");
                            this._logger.File(LogTag, exception.StackTrace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// HI connected.
        /// </summary>
        /// <param name="hi">The hi.</param>
        private void RfModeConnected(IDevice hi)
        {
            // Each connect event gives IntiatePairing a fresh budget of three attempts.
            this._retryCount = 3;
            this._logger.Log(LogTag, "RfModeConnected");
            this._logger.Log(LogTag, " isPairing flag at RfModeConnected: " + this._isPairing);
            // While pairing is already running, a connect event only resets the retry budget.
            if (!this._isPairing)
            {
                this._logger.Log(LogTag, "RfModeConnected - OnHiReConnected");
                this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnected);
                IList<IDevice> devices = this._bleAdapter.GetConnectedDevices();
                // On iOS a binaural pair is paired once both devices are connected; with one
                // connected, its Id is matched against the stored RF addresses and the opposite
                // side is connected. Example: Id equals RfAddressLeft, so _pairedHis.RightHi is
                // connected.
                if (AppData.ApplicationPlatform == EnumPlatform.iOS)
                {
                    if (devices != null)
                    {
                        if (this._configurationManager.IsBinuaralPairing)
                        {
                            if (devices.Count == 2)
                            {
                                // Started without awaiting; its result reaches the UI through
                                // notifications.
                                this.IntiatePairing();
                            }
                            else
                            {
                                try
                                {
                                    if (hi.Id.ToString().Equals(this._configurationManager.RfAddressLeft))
                                    {
                                        this.Connect(this._pairedHis.RightHi);
                                    }
                                    else if (hi.Id.ToString().Equals(this._configurationManager.RfAddressRight))
                                    {
                                        this.Connect(this._pairedHis.LeftHi);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    this._logger.Log(LogTag, "RfModeConnected - catch exception - OnHiReConnectionFailed");
                                    this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                                    this._logger.File(LogTag, "Exception with in auto reconnection");
                                    this._logger.File(LogTag, exception.StackTrace);
                                }
                            }
                        }
                        else if (devices.Count == 1)
                        {
                            this.IntiatePairing();
                        }
                    }
                }
                else
                {
                    // Other platforms pair only when the connected count matches the mode, two for
                    // binaural and one otherwise; any other count, null or empty, reports a
                    // failure.
                    if (devices != null && devices.Count > 0)
                    {
                        var count = devices.Count;
                        if (this._configurationManager.IsBinuaralPairing && count == 2)
                        {
                            this.IntiatePairing();

                        }
                        else if (!this._configurationManager.IsBinuaralPairing && count == 1)
                        {
                            this.IntiatePairing();
                        }
                        else
                        {
                            this._logger.Log(LogTag, "1. RfModeConnected - OnHiReConnectionFailed");
                            this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                        }
                    }
                    else
                    {
                        this._logger.Log(LogTag, "2. RfModeConnected - OnHiReConnectionFailed");
                        this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                    }
                }
            }
        }

        /// <summary>
        /// Intiates the pairing.
        /// </summary>
        /// <returns>The task</returns>
        private async Task IntiatePairing()
        {
            // Set before the loop so concurrent connect events skip their handling until this
            // method ends.
            this._isPairing = true;
            EnumBlePairingStatus pairingStatus;
            do
            {
                // If another path has already reached RfMode, the method stops without pairing.
                if (this._configurationManager.AppMode == EnumAppMode.RfMode)
                {
                    this._isPairing = false;
                    return;
                }

                try
                {
                    // The list always holds two entries, left then right, whatever the pairing
                    // mode.
                    pairingStatus = await this._blePairingManager.Pair(
                        new List<IDevice> { this._pairedHis.LeftHi, this._pairedHis.RightHi });
                }
                catch (Exception exception)
                {
                    // An exception ends the loop at once with no further retries.
                    this._isPairing = false;
                    this._logger.Log(LogTag, "IntiatePairing - catch exception - OnHiReConnectionFailed");
                    this._logger.File(LogTag, exception.StackTrace);
                    this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                    return;
                }
                // Success switches to RfMode and notifies; firmware validation failure also ends
                // the loop, without retries.
                if (EnumBlePairingStatus.PairingSuccess == pairingStatus)
                {

                    this._configurationManager.AppMode = EnumAppMode.RfMode;
                    this.NotifyConnectionChangeToUi(EnumBleConnectionState.RfModeConnected);
                    this._isPairing = false;
                    return;
                }
                else if (EnumBlePairingStatus.FirmwareValidationFailed == pairingStatus)
                {
                    this.NotifyConnectionChangeToUi(EnumBleConnectionState.FirmwareUpdatReconnectionFailed);
                    this._isPairing = false;
                    return;
                }

                // PairingInProgress is not reported per attempt; every other failed status is
                // reported each round.
                if (EnumBlePairingStatus.PairingInProgress != pairingStatus)
                {
                    this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
                }

                // 1500 ms between attempts. With _retryCount at 3 the attempts run at 3, 2 and 1,
                // and the loop stops at 0. If no connect event has set it, the field starts at 0,
                // so exactly one attempt runs.
                await global::System.Threading.Tasks.Task.Delay(1500).ConfigureAwait(false);
                this._retryCount--;
            }
            // The loop also ends if AppMode becomes RfMode through another path during the delay.
            while (EnumBlePairingStatus.PairingSuccess != pairingStatus
                   && this._retryCount > 0 && this._configurationManager.AppMode != EnumAppMode.RfMode);
            // After the retries are used up, a final PairingInProgress is reported as failure
            // once; any other failure falls back to AcMode when acoustic pairing was done.
            if (EnumBlePairingStatus.PairingInProgress == pairingStatus)
            {
                this.NotifyConnectionChangeToUi(EnumBleConnectionState.OnHiReConnectionFailed);
            }
            else if (this._configurationManager.IsAcousticPairingDone)
            {
                this._configurationManager.AppMode = EnumAppMode.AcMode;
            }

            // Reached on every path that leaves the loop normally, so the flag never stays set
            // after retries are used up.
            this._isPairing = false;
        }

        /// <summary>
        /// Calls each resolved callback in order; with none registered it does nothing. An
        /// exception in one callback propagates to the caller and skips the remaining ones.
        /// </summary>
        private void NotifyConnectionChangeToUi(EnumBleConnectionState connectionState)
        {
            if (this._bleConnectionCallbacks != null)
            {
                foreach (IBleConnectionCallback bleConnectionCallback in this._bleConnectionCallbacks)
                {
                    Action<EnumBleConnectionState> connectionChanged = bleConnectionCallback.ConnectionChanged;
                    connectionChanged(connectionState);
                }
            }
        }

        /// <summary>
        /// Resolves the container objects.
        /// </summary>
        private void ResolveContainerObjects()
        {
            // A short-lived scope is used only to look up the optional registrations.
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                if (scope.IsRegistered<IAndroidPairingManager>())
                {
                    this._androidPairingManager = scope.Resolve<IAndroidPairingManager>();
                }

                if (scope.IsRegistered<IBleConnectionCallback>())
                {
                    // Resolving the enumerable collects every registered callback, not just one.
                    this._bleConnectionCallbacks = scope.Resolve<IEnumerable<IBleConnectionCallback>>();
                }
            }
            
        }

        /// <summary>
        /// Timer-driven reconnection; when the guard fails it returns without scheduling, which
        /// ends the retry chain.
        /// </summary>
        private async void TryReconnection()
        {
            if (EnumAppMode.AcMode == this._configurationManager.AppMode && this._configurationManager.IsHiInRfState && this._bleAdapter.GetBleState())
            {
                EnumBlePairingStatus pairingStatus;

                    //foreground
                    if (EnumAppState.Undefined == AppData.AppState)
                    {

                        // Called without a device list, unlike the pairing in IntiatePairing.
                        pairingStatus = await this._blePairingManager.Pair();
                        _logger.Log(LogTag, "Foreground Reconnection : " + pairingStatus);
                        if (EnumBlePairingStatus.PairingSuccess == pairingStatus)
                        {
                            // Success moves the app to RfMode, restarts AAD and notifies the UI.
                            this._configurationManager.AppMode = EnumAppMode.RfMode;
                            var stateRf = EnumBleConnectionState.RfModeConnected;
                            this._aadManager.StartAad();
                            this.NotifyConnectionChangeToUi(stateRf);
                            _logger.Log(LogTag, "Foreground Reconnection is successful");
                        }
                        else if (EnumBlePairingStatus.FirmwareValidationFailed == pairingStatus)
                        {
                            // Firmware validation failure stops the chain; no timer is restarted.
                            this.NotifyConnectionChangeToUi(
                                EnumBleConnectionState.FirmwareUpdatReconnectionFailed);
                        }
                        else
                        {
                            if (this._configurationManager.IsAcousticPairingDone)
                            {
                                this._configurationManager.AppMode = EnumAppMode.AcMode;                                
                            }
                            _logger.File(LogTag, "Foreground Reconnection failed : " + pairingStatus);
                            _logger.File(LogTag, "Please make sure both HIs are CONNECTED in iOS SETTINGS, in case of  a binaural pair.");
                            // Retries every 2000 ms with this method as the callback, until
                            // pairing succeeds, firmware validation fails or the guard at the top
                            // no longer holds.
                            this._timer.StartTimer(ForegroundReconnectionTimerInterval, this.TryReconnection);
                        }
                    }

                    //background
                    else if (EnumAppState.BackGroundState == AppData.AppState)
                    {

                        // Same flow as the foreground branch, with background logging.
                        pairingStatus = await this._blePairingManager.Pair();
                        _logger.Log(LogTag, "Background Reconnection : " + pairingStatus);
                        if (EnumBlePairingStatus.PairingSuccess == pairingStatus)
                        {
                            // HIs paired
                            this._configurationManager.AppMode = EnumAppMode.RfMode;
                            var state = EnumBleConnectionState.RfModeConnected;
                            this._aadManager.StartAad();
                            this.NotifyConnectionChangeToUi(state);
                            _logger.Log(LogTag, "Background Reconnection is successful");
                        }
                        else if (EnumBlePairingStatus.FirmwareValidationFailed == pairingStatus)
                        {
                            this.NotifyConnectionChangeToUi(
                                EnumBleConnectionState.FirmwareUpdatReconnectionFailed);
                        }
                        else
                        {
                            if (this._configurationManager.IsAcousticPairingDone)
                            {
                                this._configurationManager.AppMode = EnumAppMode.AcMode;
                            }

                            _logger.Log(LogTag, "Background Reconnection failed");
                            // Background retries run every 5000 ms.
                            this._timer.StartTimer(BackgroundReconnectionTimerInterval, this.TryReconnection);
                        }
                    }
            }
        }

        #endregion
    }
}
