/*
 * Tracks the OBLE volume of the left and right devices as raw two-byte arrays, where byte 0 is
 * read as the level and byte 1 as a state flag, and reduces them to one slider value for the UI.
 * Values come from ReadObleVolume or from notifications registered with RegisterObleVolume; both
 * overwrite _leftOble and _rightOble, which GetObleSliderValue combines according to the
 * configured paired side. SendObleVolumeCommand maps a slider value the other way, to a level and
 * a mute flag, and passes them to the device access layer.
 */
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DeviceAccess;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading.Tasks;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public class ObleVolumeManager : IObleVolumeManager
    {
        #region Private Members

        private const string LogTag = "ObleVolumeManager";
        /// <summary>
        /// Stored arrays and incoming notifications must have exactly this length to be used.
        /// </summary>
        private const int ObleVolumeDataLength = 2;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleNotificationManager _bleNotificationManager;
        private readonly IFoundationConfigurationManager _configurationManager;
        private readonly IBleDeviceAccess _bleDeviceAccess;
        private readonly ILogger _logger;
        private readonly IAppCenterTracker _appCenterTracker;
        /// <summary>
        /// Null until the first successful read or valid notification; a read that fails sets it
        /// back to null.
        /// </summary>
        private byte[] _leftOble;
        private byte[] _rightOble;
        private readonly PairedHis _pairedHis;

        #endregion Private Members

        #region Public Properties

        /// <summary>
        /// Slider 0 means mute, and sliders 1 to 19 map to levels 0 to 18.
        /// </summary>
        public int ObleStepCount
        {
            get { return 19; }
        }

        #endregion

        #region Constructor

        public ObleVolumeManager(IBleAdapter bleAdapter, IFoundationConfigurationManager configurationManager, ILogger logger, PairedHis pairedHis,
            IBleNotificationManager bleNotificationManager, IBleDeviceAccess bleDeviceAccess, IAppCenterTracker appCenterTracker)
        {
            _bleAdapter = bleAdapter;
            _configurationManager = configurationManager;
            _logger = logger;
            _pairedHis = pairedHis;
            _bleNotificationManager = bleNotificationManager;
            _bleDeviceAccess = bleDeviceAccess;
            _appCenterTracker = appCenterTracker;
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// A side with no paired device keeps whatever it last held. A side whose read fails
        /// becomes null, and the combined value is then -1 whenever that side is needed.
        /// </summary>
        public async Task<int> ReadObleVolume()
        {
            // We have Single OBLE Value.
            try
            {
                if (null != _pairedHis.LeftHi)
                    _leftOble = await ReadObleVolume(_pairedHis.LeftHi);

                if (null != _pairedHis.RightHi)
                    _rightOble = await ReadObleVolume(_pairedHis.RightHi);

                return GetObleSliderValue();
            }
            catch (ArgumentNullException exception)
            {
                // ArgumentNullException must be caught before its base ArgumentException; both are
                // logged to file, tracked and rethrown wrapped in BluetoothLeException.
                _logger.File(LogTag, "ArgumentNullException occured in ReadObleVolume()\n" + exception.Message + "\n" + exception.StackTrace);
                _appCenterTracker.TrackEvents(exception);
                throw new BluetoothLeException("ArgumentNullException occured in ReadObleVolume", exception);
            }
            catch (ArgumentException exception)
            {
                _logger.File(LogTag, "ArgumentException occured in ReadObleVolume()\n" + exception.Message + "\n" + exception.StackTrace);
                _appCenterTracker.TrackEvents(exception);
                throw new BluetoothLeException("ArgumentException occured in ReadObleVolume", exception);
            }
        }

        /// <summary>
        /// Combines the cached arrays without reading from the devices.
        /// </summary>
        public int GetLatestObleVolume()
        {
            return GetObleSliderValue();
        }

        /// <summary>
        /// Returns false for a null device, otherwise true once StartNotify completes.
        /// </summary>
        public async Task<bool> RegisterObleVolume(IDevice hi)
        {
            if (null != hi)
            {
                ICharacteristic characteristic = _pairedHis.GetCharacteristic(hi, "8B820C6D-0F0C-40BB-B422-3770FA72A864");
                await _bleAdapter.StartNotify(characteristic, ObleVolumeNotificationReceived);
                return true;
            }
            return false;
        }

        public async Task UnRegisterObleVolume(IDevice hi)
        {
            if (null != hi)
            {
                ICharacteristic characteristic = _pairedHis.GetCharacteristic(hi, "8B820C6D-0F0C-40BB-B422-3770FA72A864");
                _bleAdapter.StopNotify(characteristic);
            }
        }

        public void SendObleVolumeCommand(int obleSliderValue)
        {
            //OBLE value ranges from 0 to 18, equivalent to slider value (maximum value is 19)
            //For slider value 0, OBLE is mute and OBLE value is 0
            //For slider value greater than 0, OBLE is unmute and OBLE value = slider value - 1
            byte obleValue = obleSliderValue == 0 ? (byte)0 : (byte)(obleSliderValue - 1);
            // Example: slider 12 sends level 11 unmuted, and slider 0 sends level 0 muted; reading
            // back [11, 1] gives 12 again in GetObleSliderValue.
            EnumObleMuteState obleMuteState = obleSliderValue == 0 ? EnumObleMuteState.Mute : EnumObleMuteState.Unmute;

            _bleDeviceAccess.SendObleVolumeCommand(obleValue, obleMuteState);
        }
        #endregion Public Methods

        #region OBLE/OSP Values

        /// <summary>
        /// Data whose length is not two, or data from a device matching neither configured address,
        /// is dropped, yet the UI is still notified with the current combined value.
        /// </summary>
        private void ObleVolumeNotificationReceived(string characteristicUuid, string hiId, byte[] data)
        {
            EnumEarSide earSide = GetEarSide(hiId);
            if (null != data && ObleVolumeDataLength == data.Length)
            {
                if (earSide == EnumEarSide.Left)
                {
                    _leftOble = data;
                }
                else if (EnumEarSide.Right == earSide)
                {
                    _rightOble = data;
                }
            }

            _bleNotificationManager.NotifyUi(characteristicUuid, GetObleSliderValue());
        }

        #endregion OBLE/OSP Values

        #region Private Methods

        /// <summary>
        /// Returns null for a null device or on a BluetoothLeException, which is only logged to
        /// file; the service is looked up through Services.TaltalinHi.
        /// </summary>
        private async Task<byte[]> ReadObleVolume(IDevice hi)
        {
            try
            {
                if (null != hi)
                {
                    IService obleService = await _bleAdapter.GetService(hi, Services.TaltalinHi);
                    ICharacteristic characteristic = await _bleAdapter.GetCharacteristic(obleService, "8B820C6D-0F0C-40BB-B422-3770FA72A864");
                    var data = await _bleAdapter.Read(characteristic);
                    return data;
                }
            }
            catch (BluetoothLeException exception)
            {
                _logger.File(LogTag, exception.Message + exception.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Exact string comparison against the configured addresses; hiId must not be null.
        /// </summary>
        private EnumEarSide GetEarSide(string hiId)
        {
            if (hiId.Equals(_configurationManager.RfAddressLeft))
                return EnumEarSide.Left;
            if (hiId.Equals(_configurationManager.RfAddressRight))
                return EnumEarSide.Right;
            return EnumEarSide.None;
        }

        /// <summary>
        /// Level and state both start at -1, so the result is -1 when a needed side's array is
        /// missing or the wrong length, or when PairedHiSide is not Both, Left or Right.
        /// </summary>
        private int GetObleSliderValue()
        {
            int obleValue = -1;
            int obleState = -1;
            if (EnumEarSide.Both == _configurationManager.PairedHiSide)
            {
                if (null != _leftOble && null != _rightOble && _leftOble.Length == ObleVolumeDataLength && _rightOble.Length == ObleVolumeDataLength)
                {
                    // Taking the average OBLE or OSP value for Both
                    obleValue = (_leftOble[0] + _rightOble[0]) / 2;
                    // Example: left [10, 1] and right [13, 0] give level (10 + 13) / 2 = 11 by
                    // integer division and state 1 | 0 = 1, so the result is 12; the pair counts
                    // as unmuted when either side is.
                    obleState = _leftOble[1] | _rightOble[1];
                }
            }
            else if (_configurationManager.PairedHiSide == EnumEarSide.Left)
            {
                if (null != _leftOble && _leftOble.Length == ObleVolumeDataLength)
                {
                    obleValue = _leftOble[0];
                    obleState = _leftOble[1];
                }
            }
            else if (EnumEarSide.Right == _configurationManager.PairedHiSide)
            {
                if (null != _rightOble && _rightOble.Length == ObleVolumeDataLength)
                {
                    obleValue = _rightOble[0];
                    obleState = _rightOble[1];
                }
            }

            // State 1 shifts levels 0 to 18 up to sliders 1 to 19, and state 0 forces slider 0.
            // Any other state, including the -1 start value, leaves the level unchanged.
            if (1 == obleState)
            {
                // OBLE/Slider Values ranges from 0 to 18;
                obleValue++;
            }
            else if (obleState == 0)
            {
                obleValue = 0;
            }

            return obleValue;
        }

        #endregion Private Methods
    }
}
