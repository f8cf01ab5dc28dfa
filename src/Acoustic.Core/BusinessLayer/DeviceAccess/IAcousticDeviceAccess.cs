using System;
using System.Collections.Generic;
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace Acoustic.Core.BusinessLayer.DeviceAccess
{
    /// <summary>
    /// Hearing-aid commands sent as tones through the phone's speaker. Each call hands its tones to the player before it
    /// returns, waiting first while an earlier tone is still playing.
    /// </summary>
    public interface IAcousticDeviceAccess
    {
        CommandProcessingStatus SendClusterCommand(int program, EnumEarSide earSide);

        /// <summary>
        /// MinimumVolumeReached or MaximumVolumeReached when the volume lies below or above the volume levels; the
        /// nearest level is sent then.
        /// </summary>
        CommandProcessingStatus SendVolumeCommand(int volume, EnumEarSide earSide);

        /// <param name="muteState">An EnumAcousticMuteUnmuteValues value.</param>
        CommandProcessingStatus SendReceiverMuteCommand(int muteState, EnumEarSide earSide);

        CommandProcessingStatus SendTinnitusVolumeCommand(int tinnitusVolume, EnumEarSide earSide);

        /// <param name="soundBalance">-8..7 as a 4-bit two's complement (8..15 are -8..-1), as SoundBalanceUtils gives it.</param>
        CommandProcessingStatus SendSoundBalanceCommand(int soundBalance, EnumEarSide earSide);

        /// <param name="slnfState">An EnumSlnfState value.</param>
        CommandProcessingStatus SendSlnfCommand(int slnfState, EnumEarSide earSide);

        /// <param name="iZoom">0..10; a negative level (zoom off) sends nothing.</param>
        CommandProcessingStatus SendIZoomCommand(int iZoom, EnumEarSide earSide);

        /// <param name="fourBand">Gains in dB, -12..9 in steps of 3.</param>
        CommandProcessingStatus SendFourBandEqualizerCommand(IDictionary<EnumFourBandEqualizer, int> fourBand, EnumEarSide earSide);

        /// <summary>
        /// Plays a pairing request with the side's stored pairing id, or a new address when there is none, and returns
        /// that address with ProcessingOk.
        /// </summary>
        Tuple<byte, CommandProcessingStatus> SendPairingRequest(EnumEarSide earSide);

        /// <summary>
        /// Makes the addresses the ones commands are sent to, and marks the acoustic pairing done.
        /// </summary>
        void SaveAcousticPairingAddress(byte leftAddress, byte rightAddress);
    }
}
