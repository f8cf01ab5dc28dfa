/*
 * Reads and tracks a two-sided value from one characteristic on the paired devices. ReadObleVolume
 * reads the left device, then the right, and stores each result in _obleVolumes under its side.
 * RegisterObleVolume subscribes to notifications; the handler maps the sending device id to a side
 * through the configuration service, stores 2-byte payloads and passes the whole dictionary to
 * NotifyUi. Both paths write into the same dictionary instance, so it always holds the latest
 * value from either source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;
using TeleCare.Hi.Services;

namespace TeleCare.Hi.Ble.Services
{
    public class ObleVolumeManager : IObleVolumeManager
    {
        private const string LogTag = "ObleVolumeManager";
        private const string AdvanceControlServiceUuid = "8B821572-0F0C-40BB-B422-3770FA72A864";
        private const string ObleVolumeCharacteristicUuid = "8B820C6D-0F0C-40BB-B422-3770FA72A864";
        private readonly TeleCare.Hi.Services.IBleAdapter _bleAdapter;
        private readonly IBleNotificationManager _bleNotificationManager;
        private readonly PairedHis _pairedHis;
        private readonly IHiConfigurationInfoService _hiConfigurationInfoService;
        /// <summary>
        /// Keyed by side; notifications from a device matching neither configured address are
        /// stored under EnumSide.None.
        /// </summary>
        private readonly Dictionary<EnumSide, byte[]> _obleVolumes;

        public ObleVolumeManager(TeleCare.Hi.Services.IBleAdapter bleAdapter, PairedHis pairedHis, IBleNotificationManager bleNotificationManager, IHiConfigurationInfoService hiConfigurationInfoService)
        {
            _hiConfigurationInfoService = hiConfigurationInfoService;
            _bleAdapter = bleAdapter;
            _pairedHis = pairedHis;
            _bleNotificationManager = bleNotificationManager;
            _obleVolumes = new Dictionary<EnumSide, byte[]>();
        }

        /// <summary>
        /// The two reads are awaited one after the other, so a failure on the left device stops
        /// before the right is read. With neither device paired, the dictionary is returned
        /// unchanged, possibly empty.
        /// </summary>
        public async Task<Dictionary<EnumSide, byte[]>> ReadObleVolume()
        {
            try
            {
                if (_pairedHis.LeftHi != null)
                {
                    var data = await ReadObleVolume(_pairedHis.LeftHi);

                    byte[] leftEarVolumeData;

                    // Replaces any earlier value for this side. Unlike the notification path, no
                    // length check is made, so whatever the read returns is stored.
                    if (_obleVolumes.TryGetValue(EnumSide.LeftEar, out leftEarVolumeData))
                    {
                        _obleVolumes[EnumSide.LeftEar] = data;
                    }
                    else
                    {
                        _obleVolumes.Add(EnumSide.LeftEar, data);
                    }
                }

                if (_pairedHis.RightHi != null)
                {
                    var data = await ReadObleVolume(_pairedHis.RightHi);

                    byte[] rightEarVolumeData;

                    if (_obleVolumes.TryGetValue(EnumSide.RightEar, out rightEarVolumeData))
                    {
                        _obleVolumes[EnumSide.RightEar] = data;
                    }
                    else
                    {
                        _obleVolumes.Add(EnumSide.RightEar, data);
                    }
                }
                // Returns the internal dictionary itself, so later reads or notifications change
                // what the caller holds.
                return _obleVolumes;
            }
            catch (ArgumentNullException exception)
            {
                Log.Message("ArgumentNullException occured in ReadObleVolume()\n" + exception.Message + "\n" + exception.StackTrace);
                Log.Message("ArgumentNullException occured in ReadObleVolume()\n" + exception.Message + "\n" + exception.StackTrace);
                Log.Exception(exception);
                throw new Exception("ArgumentNullException occured in ReadObleVolume", exception);
            }
            catch (ArgumentException exception)
            {
                Log.Message("ArgumentException occured in ReadObleVolume()\n" + exception.Message + "\n" + exception.StackTrace);
                Log.Message("ArgumentException occured in ReadObleVolume()\n" + exception.Message + "\n" + exception.StackTrace);
                Log.Exception(exception);
                throw new Exception("ArgumentException occured in ReadObleVolume", exception);
            }
        }

        /// <summary>
        /// Returns false for a null device without touching the adapter. Otherwise it returns true
        /// once StartNotify has been awaited, and ObleVolumeNotificationReceived then handles each
        /// notification.
        /// </summary>
        public async Task<bool> RegisterObleVolume(IDevice hi)
        {
            if (hi != null)
            {
                var service = await _bleAdapter.GetService(hi, AdvanceControlServiceUuid);
                var obleVolumeCharacteristic = await _bleAdapter.GetCharacteristic(service, ObleVolumeCharacteristicUuid);

                await _bleAdapter.StartNotify(obleVolumeCharacteristic, ObleVolumeNotificationReceived);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Being async void, the caller cannot await completion, and exceptions from the service or
        /// characteristic lookup are not returned to it.
        /// </summary>
        public async void UnRegisterObleVolume(IDevice hi)
        {
            if (hi != null)
            {
                var service = await _bleAdapter.GetService(hi, AdvanceControlServiceUuid);
                var obleVolumeCharacteristic = await _bleAdapter.GetCharacteristic(service, ObleVolumeCharacteristicUuid);

                _bleAdapter.StopNotify(obleVolumeCharacteristic);
            }
        }

        private async Task<byte[]> ReadObleVolume(IDevice hi)
        {
            if (hi != null)
            {
                var service = await _bleAdapter.GetService(hi, AdvanceControlServiceUuid);
                var characteristic = await _bleAdapter.GetCharacteristic(service, ObleVolumeCharacteristicUuid);

                // The variable name aside, this holds the raw bytes read from the characteristic,
                // which are returned unchanged.
                var evaluationTimeMs = await _bleAdapter.Read(characteristic);

                return evaluationTimeMs;
            }
            else return null;
        }

        /// <summary>
        /// Uses string.Equals, which is ordinal and case-sensitive, against the configured left and
        /// then right address; for example, an id matching neither gives None. A null hiId throws.
        /// </summary>
        private EnumSide GetEarSide(string hiId)
        {
            if (hiId.Equals(_hiConfigurationInfoService.LeftHiBleAddress))
            {
                return EnumSide.LeftEar;
            }
            if (hiId.Equals(_hiConfigurationInfoService.RightHiBleAddress))
            {
                return EnumSide.RightEar;
            }
            return EnumSide.None;
        }
         
        private void ObleVolumeNotificationReceived(string characteristicUuid, string hiId, byte[] data)
        {
            // The side is resolved before the payload is checked, so an unknown device still
            // reaches NotifyUi.
            var earSide = GetEarSide(hiId);

            // Payloads of any length other than 2 are not stored, but the current dictionary is
            // still sent to the UI.
            if (data != null && data.Length == 2)
            {
                byte[] obleVol;

                if (_obleVolumes.TryGetValue(earSide, out obleVol))
                {
                    _obleVolumes[earSide] = data;
                }
                else
                {
                    _obleVolumes.Add(earSide, data);
                }
            }
            _bleNotificationManager.NotifyUi(characteristicUuid, _obleVolumes);
        }
    }
}
