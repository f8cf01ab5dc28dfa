using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.DeviceAccess
{
    /// <summary>
    /// Stores the values sent to the hearing aids in the current program and the configuration.
    /// </summary>
    public interface ICommandPersistence
    {
        void SaveProgramValue(byte value);
        void SaveReceiverMuteValue(byte value);
        void SaveVolumeValue(byte value);
        void SaveVolumeValue(byte value, EnumEarSide hiSide);
        void SaveTinnitusVolumeValue(byte value);
        void SaveTinnitusVolumeValue(byte value, EnumEarSide hiSide);
        void SaveSoundControlValue(byte value);
        void SaveCrossControlValue(byte value);
        void SaveLowBatteryIntervalValue(byte value);
    }
}
