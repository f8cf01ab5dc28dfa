/*
 * Sends immediate commands to a hearing instrument: program, volume, tinnitus volume, sound
 * balance, Slnf, IZoom, receiver mute, Nele, four-band equalizer, Oble volume and combined device
 * settings. It also keeps a settable acoustic mode flag. Callers can register handlers for command
 * processing status and Arc command processing status.
 */
namespace MyHearing.Core
{
    using System;
    using System.Collections.Generic;

    using Foundation.Core.BusinessLayer.CommandProcessor;
    using Foundation.Core.BusinessLayer.Commands;

    public interface IDeviceAccess
    {
        #region HA-Immediate Commands

        bool IsAcousticMode { get; set; }

        void RegisterForCommandProcessingStatus(EventHandler<CommandProcessingStatus> eventHandler);

		void RegisterForArcCommandProcessingStatus(EventHandler<EventArgs> eventHandler);

        void SendProgramCommand(int programNumber);

        void SendVolumeCommand(int volume);

        void SendTinnitusVolumeCommand(int tinnitusVolume);

        void SendSoundBalanceCommand(int soundBalance);

        void SendSlnfCommand(int slnfCmdId);

        void SendIZoomCommand(int iZoom);

        void SendReceiverMuteCommand(int muteState);

        void SendNeleCommand(byte value);

        /// <summary>
        /// Takes one value for each four-band equalizer key.
        /// </summary>
        void SendFourBandEqualizerCommand(IDictionary<EnumFourBandEqualizer, int> fourBand);

        /// <summary>
        /// iZoom is nullable, so a combined send can leave it unspecified.
        /// </summary>
        void SendDeviceSettings(int program, int volume, int soundBalance, int slnf, int? iZoom);

		void SendObleVolumeCommand(int volume, EnumObleMuteState muteStat);
  
        #endregion
    }
}
