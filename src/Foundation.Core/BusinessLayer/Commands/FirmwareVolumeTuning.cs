using System;
using System.Globalization;
using BluetoothLE.Core.BusinessLayer.DBManager;

namespace Foundation.Core.BusinessLayer.Commands
{
    /// <summary>
    /// The volume scale of the paired hearing aids, from the firmware revision of the device information. Lower
    /// firmware (major version below 6, or no revision known yet) takes no volume 0: the scale runs 0..16 with 0 for
    /// a muted receiver and level n sent as n - 1, its middle at 8. Higher firmware takes volume 0 as a level: the
    /// scale runs 0..15, its middle at 7.
    /// </summary>
    public class FirmwareVolumeTuning
    {
        private const int FirstHigherMajorVersion = 6;
        private const int LowerFirmwareMaxVolumeLevel = 16;
        private const int LowerFirmwareMedialVolumeLevel = 8;
        private const int HigherFirmwareMaxVolumeLevel = 15;
        private const int HigherFirmwareMedialVolumeLevel = 7;

        private readonly IDeviceInformationManager _deviceInformationManager;

        public FirmwareVolumeTuning(IDeviceInformationManager deviceInformationManager)
        {
            _deviceInformationManager = deviceInformationManager;
        }

        public bool IsLowerVersionFirmware()
        {
            var firmwareRevision = _deviceInformationManager.FirmwareRevision;
            if (string.IsNullOrEmpty(firmwareRevision))
            {
                return true;
            }
            var majorVersion = firmwareRevision.Split('.')[0].Trim();
            int major;
            if (!int.TryParse(majorVersion, NumberStyles.Integer, CultureInfo.InvariantCulture, out major))
            {
                return true;
            }
            return major < FirstHigherMajorVersion;
        }

        public int GetMaxVolumeLevel()
        {
            return IsLowerVersionFirmware() ? LowerFirmwareMaxVolumeLevel : HigherFirmwareMaxVolumeLevel;
        }

        public int GetMedialVolumeLevel()
        {
            return IsLowerVersionFirmware() ? LowerFirmwareMedialVolumeLevel : HigherFirmwareMedialVolumeLevel;
        }
    }
}
