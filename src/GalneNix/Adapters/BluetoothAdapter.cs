/*
 * Bridges Bluetooth connection events and activity-type changes to the AAD manager and the BLE
 * service. Init resolves the AAD and connection managers from the locator and then subscribes both
 * handlers, so nothing is handled before it runs. On a connection event, the failed, disconnecting
 * and disconnected states all go to HandleConnectionLost. A connected state may start AAD, subject
 * to IsAadAllowed, and then pairs the reported side again; connecting and any other state are
 * ignored. On an activity change the current setting is read, and the activity is passed on only
 * when the program number is 0.
 */
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using TeleCare.Hi.Core;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Ble.Services;
using GalneNix.Services;
using TeleCare.Hi.Services;
using TeleCare.Hi.Types;

namespace GalneNix.Adapters
{
    public class BluetoothAdapter
    {
        #region Fields

        /// <summary>
        /// Resolved from the locator in Init rather than injected, so this and the connection
        /// manager below stay null until Init runs.
        /// </summary>
        IAadManager _aadManager;
        IBleConnectionManager _bleConnectionManager;
        private readonly ISettingsService _settingsService;
        private readonly ILocator _locator;
        private readonly IBleService _bleService;

        #endregion

        #region Constructor

        public BluetoothAdapter( ILocator locator,
                                 ISettingsService settingsService,
                                 IBleService bleService
                               )
        {
            _bleService = bleService;
            _locator = locator;
            _settingsService = settingsService;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Must run before any event can be handled. The null checks keep a manager that was
        /// already resolved, so the locator is asked only for a missing one.
        /// </summary>
        public void Init()
        {
            if ( null == _aadManager )
            {
                _aadManager = _locator.Resolve<IAadManager>();
            }

            if ( null == _bleConnectionManager )
            {
                _bleConnectionManager = _locator.Resolve<IBleConnectionManager>();
            }

            _aadManager.ActivityTypeChanged += OnActivityChanged;
            _bleConnectionManager.BleConnectionStateChanged += OnBleConnectionStateChanged;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// This is async void because it is an event handler, so the manager raising the event does
        /// not wait for re-pairing to finish.
        /// </summary>
        private async void OnBleConnectionStateChanged( object sender, BleConnectionStateChangedArg connectionStateChanged )
        {
            EnumBleConnectionState status = connectionStateChanged.Status;
            EnumSide side = connectionStateChanged.HiDeviceSide;

            switch ( status )
            {
                // Failed and Disconnecting fall through to the same handling as Disconnected: all
                // three count as a lost connection.
                case EnumBleConnectionState.Failed:
                case EnumBleConnectionState.Disconnecting:
                    HandleConnectionLost();
                    break;
                case EnumBleConnectionState.Disconnected:
                    HandleConnectionLost();
                    break;
                case EnumBleConnectionState.Connected:
                    await HandleConnectionRegained( side );
                    break;
                case EnumBleConnectionState.Connecting:
                    break;
                default:
                    break;
            }
        }

        private void HandleConnectionLost()
        {
            if ( IsAadAllowed() )
            {
                _aadManager.StopAad();
            }
        }

        /// <summary>
        /// Re-pairs only the side that reported Connected. A false result is logged, and there is
        /// no retry.
        /// </summary>
        private async Task HandleConnectionRegained( EnumSide side )
        {
            if ( IsAadAllowed() )
            {
                _aadManager.StartAad();
            }

            var result = await _bleService.Pair( side );

            if ( !result )
            {
                Log.Error( "Repairing on reconnecting to HI failed" );
            }
        }

        private bool IsAadAllowed()
        {
            var bluetoothEnabled = _locator.Resolve<IHearingDeviceService>().BluetoothEnabled;
            return false;
        }

        private async void OnActivityChanged( object sender, EnumActivityType activity )
        {

            var maybeSetting = await _settingsService.GetSetting();

            // maybeSetting converts to false when no setting could be read. The activity is
            // forwarded only when a setting exists and its program number is 0; otherwise it is
            // dropped.
            if ( !maybeSetting || !maybeSetting.Object.ProgramNumber.Equals( 0 ) )
            {
                return;
            }

            _aadManager.ProcessActivityInUniversalProgram( activity );

        }
        #endregion

    }
}
