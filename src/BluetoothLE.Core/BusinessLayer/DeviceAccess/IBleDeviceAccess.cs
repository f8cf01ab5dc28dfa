using System.Collections.Generic;
using System.Threading.Tasks;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.DeviceAccess
{
    /// <summary>
    /// Sends hearing-aid commands over Bluetooth LE. The commands run one after another in the order
    /// they were given; each returned task completes once its command has been written (or has
    /// failed) and what it set has been stored, and never faults, so callers may leave it.
    /// </summary>
    public interface IBleDeviceAccess
    {
        Task SendProgramCommand(byte program, SoundIndicator soundIndicator);
        Task SendVolumeCommand(byte volume);
        Task SendVolumeCommand(byte volume, EnumEarSide hiSide);
        Task SendTinnitusVolumeCommand(byte tinnitusVolume);
        Task SendSoundControlCommand(byte soundControl);
        Task SendSlnfCommand(byte slnfState);
        Task SendIZoomCommand(byte iZoom);
        Task SendReceiverMuteCommand(byte muteState);
        Task SendNeleCommand(byte neleState);
        Task SendFourBandEqualizerCommand(IDictionary<EnumFourBandEqualizer, int> fourBandValues, EnumEarSide hiSide);
        Task SendObleVolumeCommand(byte volumeLevel, EnumObleMuteState muteState);
        Task SendAcousticPairingCommand(byte acousticAddress, EnumEarSide hiSide);
        Task SendRfKeepAliveCommand(byte sessionTimeOutCode);
    }
}
