using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Writes the streaming (OBLE) volume to the OBLE volume characteristic of the Hi service in the
    /// form ObleVolumeManager reads it back: two bytes, the volume (0..18) and the state, 1 for
    /// unmuted (Unmute, MuteOff) and 0 for muted (Mute).
    /// </summary>
    public class ObleVolumeCommand : BleCommand
    {
        private readonly byte _volumeLevel;
        private readonly EnumObleMuteState _muteState;

        public ObleVolumeCommand(byte volumeLevel, EnumObleMuteState muteState)
            : base(EnumEarSide.Both)
        {
            _volumeLevel = volumeLevel;
            _muteState = muteState;
            ServiceUuid = Services.TaltalinHi;
            CharacteristicUuid = TaltalinHiService.ObleVolume;
            Operation = EnumBleOperation.Write;
        }

        public override byte[] GetCommandString()
        {
            return new[] { _volumeLevel, (byte)(EnumObleMuteState.Mute == _muteState ? 0 : 1) };
        }
    }
}
