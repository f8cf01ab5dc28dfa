/*
 * Each public setter checks, clamps or masks its value, picks a command code and hands it to Send.
 * Send plays that code once per address from GetAddresses and waits while CommandSender spaces the
 * tones. A counter of commands still in progress decides when AllCommandsProcessed is reported, so
 * overlapping or grouped sends produce one such report after the last of them. Pairing is
 * separate: SendPairingRequest plays a request and returns its address, and only
 * SaveAcousticPairingAddress stores addresses that later commands use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Acoustic.Core.BusinessLayer.AcousticInterface;
using ARC.Core;
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Manager;

namespace Acoustic.Core.BusinessLayer.DeviceAccess
{
    /// <summary>
    /// Turns each setting into its ARC command code (CommandEnumList, CommandSLNF, CommandReceiverMute,
    /// CommandEqualizerBand1..4) and plays it through the player once for each acoustic address of the side: the
    /// left and right addresses of the configuration, or ConfigurationManager.Instance.PairingAdress when the side has
    /// none. A value the hearing aids have no command for sends nothing and gives QueueCommandFailed. Each played
    /// command is reported to the command processor callbacks, and AllCommandsProcessed once no command is left to play.
    /// </summary>
    public class AcousticDeviceAccess : IAcousticDeviceAccess
    {
        /// <summary>
        /// Gains run from -12 to 9 dB, so the offset from -12 divided by 3 gives steps 0..7, one
        /// for each of the 8 codes of a band.
        /// </summary>
        private const int EqualizerMinimumGain = -12;
        private const int EqualizerMaximumGain = 9;
        private const int EqualizerGainStep = 3;

        private readonly IPlayer _player;
        private readonly IFoundationConfigurationManager _configurationManager;
        private readonly ISharedPairingChannel _sharedPairingChannel;
        private readonly IAcousticPairingManager _acousticPairingManager;
        private readonly IEnumerable<ICommandProcessorCallback> _commandProcessorCallbacks;
        /// <summary>
        /// Counts commands started but not yet finished, across all threads. It is changed only
        /// through Interlocked, and AllCommandsProcessed is reported when it returns to zero.
        /// </summary>
        private int _pendingCommands;

        public AcousticDeviceAccess(IPlayer player,
            IFoundationConfigurationManager configurationManager,
            ISharedPairingChannel sharedPairingChannel,
            IAcousticPairingManager acousticPairingManager,
            IEnumerable<ICommandProcessorCallback> commandProcessorCallbacks)
        {
            _player = player;
            _configurationManager = configurationManager;
            _sharedPairingChannel = sharedPairingChannel;
            _acousticPairingManager = acousticPairingManager;
            _commandProcessorCallbacks = commandProcessorCallbacks;
        }

        public CommandProcessingStatus SendClusterCommand(int program, EnumEarSide earSide)
        {
            var programs = CommandEnumList.GetProgramCommandEnumList();
            // Only programs 0..5 have codes. Any other value fails without playing a tone or
            // calling the callbacks.
            if (program < 0 || program >= programs.Count)
            {
                return CommandProcessingStatus.QueueCommandFailed;
            }
            return Send(programs[program], earSide);
        }

        public CommandProcessingStatus SendVolumeCommand(int volume, EnumEarSide earSide)
        {
            var levels = CommandEnumList.GetVolumeLevelCommandEnumList();
            // An out-of-range volume still sends the nearest end level and then reports which end
            // was hit: -3 sends code 0 with MinimumVolumeReached, and 20 sends code 16 with
            // MaximumVolumeReached.
            if (volume < 0)
            {
                Send(levels[0], earSide);
                return CommandProcessingStatus.MinimumVolumeReached;
            }
            if (volume >= levels.Count)
            {
                Send(levels[levels.Count - 1], earSide);
                return CommandProcessingStatus.MaximumVolumeReached;
            }
            return Send(levels[volume], earSide);
        }

        public CommandProcessingStatus SendReceiverMuteCommand(int muteState, EnumEarSide earSide)
        {
            var mute = muteState == (int)EnumAcousticMuteUnmuteValues.Mute;
            // Any value other than Mute or Unmute fails before anything is sent or stored.
            if (!mute && muteState != (int)EnumAcousticMuteUnmuteValues.Unmute)
            {
                return CommandProcessingStatus.QueueCommandFailed;
            }
            var status = Send((byte)(mute ? CommandReceiverMute.Mute : CommandReceiverMute.Unmute), earSide);
            // The stored mute flag is written only after the tone has been handed to the player.
            _configurationManager.IsReceiverMuted = mute;
            return status;
        }

        public CommandProcessingStatus SendTinnitusVolumeCommand(int tinnitusVolume, EnumEarSide earSide)
        {
            var levels = CommandEnumList.GetTinnitusVolumeLevelCommandEnumList();
            // Out-of-range levels are clamped: -5 sends level 0 (code 23), and 20 sends level 15
            // (code 38).
            return Send(levels[Clamp(tinnitusVolume, 0, levels.Count - 1)], earSide);
        }

        public CommandProcessingStatus SendSoundBalanceCommand(int soundBalance, EnumEarSide earSide)
        {
            // Only the low four bits count, read as two's complement. For example, 13 gives nibble
            // 13, balance -3, index 5 and code 44, and 0x1D gives the same.
            var nibble = soundBalance & 0x0F;
            var balance = nibble >= 8 ? nibble - 16 : nibble;
            return Send(CommandEnumList.GetSoundBalanceVolumeLevelCommandEnumList()[balance + 8], earSide);
        }

        public CommandProcessingStatus SendSlnfCommand(int slnfState, EnumEarSide earSide)
        {
            CommandSLNF command;
            // Two states share the default-microphone command. Any state without a case fails and
            // sends nothing.
            switch ((EnumSlnfState)slnfState)
            {
                case EnumSlnfState.SlnDefaultmicEmulator:
                case EnumSlnfState.SPEAKER_OFF:
                    command = CommandSLNF.UseDefaultMicrophones;
                    break;
                case EnumSlnfState.SLNF_STATE_PHONECALL_FRONT:
                    command = CommandSLNF.UseSlnfAndUseFront;
                    break;
                case EnumSlnfState.SLNF_STATE_PHONECALL_BACK:
                    command = CommandSLNF.UseSlnfAndUseBack;
                    break;
                case EnumSlnfState.SLNF_STATE_PHONECALL_LEFT:
                    command = CommandSLNF.UseSlnfAndUseLeft;
                    break;
                case EnumSlnfState.SLNF_STATE_PHONECALL_RIGHT:
                    command = CommandSLNF.UseSlnfAndUseRight;
                    break;
                default:
                    return CommandProcessingStatus.QueueCommandFailed;
            }
            return Send((byte)command, earSide);
        }

        public CommandProcessingStatus SendIZoomCommand(int iZoom, EnumEarSide earSide)
        {
            // Zoom off counts as success, yet it plays nothing and calls no callback.
            if (iZoom < 0)
            {
                return CommandProcessingStatus.ProcessSucessfull;
            }
            var levels = CommandEnumList.GetIZoomCommandEnumList();
            // Levels above 10 are capped at 10 (code 65).
            return Send(levels[Math.Min(iZoom, levels.Count - 1)], earSide);
        }

        /// <summary>
        /// Sends the bands in order 1 to 4; a gain between the steps goes to the nearest step.
        /// </summary>
        public CommandProcessingStatus SendFourBandEqualizerCommand(IDictionary<EnumFourBandEqualizer, int> fourBand, EnumEarSide earSide)
        {
            // This keeps the counter above zero across the bands, so AllCommandsProcessed comes
            // once after the last band rather than after each one. With an empty dictionary, the
            // matching Played still reports it.
            Interlocked.Increment(ref _pendingCommands);
            // Sorting by key sends the bands in enum order, whatever order the dictionary yields
            // them.
            foreach (var band in fourBand.OrderBy(band => band.Key))
            {
                var gain = Clamp(band.Value, EqualizerMinimumGain, EqualizerMaximumGain);
                // Example: 4 dB gives (4 + 12) / 3 = 5.33, which rounds to step 5 (3 dB, the
                // nearest step). A gain of 20 dB clamps to 9 and gives step 7.
                var step = (int)Math.Round((gain - EqualizerMinimumGain) / (double)EqualizerGainStep, MidpointRounding.AwayFromZero);
                // Each band is a separate Send, so the callbacks get one ProcessSucessfull per
                // band.
                Send(GetEqualizerCommand(band.Key, step), earSide);
            }
            Played();
            return CommandProcessingStatus.ProcessSucessfull;
        }

        public Tuple<byte, CommandProcessingStatus> SendPairingRequest(EnumEarSide earSide)
        {
            // A stored pairing id of 0 is treated like a missing one and leads to a fresh random
            // address.
            var address = _sharedPairingChannel.IsPairingIdExists(earSide) ? _sharedPairingChannel.GetPairingId(earSide) : (byte)0;
            if (address == 0)
            {
                address = _acousticPairingManager.GetPairingAddress();
            }
            // Nothing is stored here; commands go to a new address only after
            // SaveAcousticPairingAddress.
            CommandSender.SendPairingRequest(address, _player);
            return Tuple.Create(address, CommandProcessingStatus.ProcessingOk);
        }

        public void SaveAcousticPairingAddress(byte leftAddress, byte rightAddress)
        {
            _configurationManager.AcousticAddressLeft = leftAddress;
            _configurationManager.AcousticAddressRight = rightAddress;
            _configurationManager.IsAcousticPairingDone = true;
            // The default address takes the left address unless it is 0: left 0 and right 7 give
            // 7.
            ConfigurationManager.Instance.PairingAdress = leftAddress != 0 ? leftAddress : rightAddress;
            ConfigurationManager.Instance.IsPaired = true;
        }

        private CommandProcessingStatus Send(byte command, EnumEarSide earSide)
        {
            // The count is raised before any tone plays, so an overlapping call on another thread
            // cannot see zero and report AllCommandsProcessed early.
            Interlocked.Increment(ref _pendingCommands);
            foreach (var address in GetAddresses(earSide))
            {
                // Each call waits inside CommandSender until the previous 400 ms frame and its 50
                // ms pause are over, so every extra address adds about that much time.
                CommandSender.SendCommand(command, address, _player);
            }
            // There is one success report per command, however many addresses it went to.
            Report(CommandProcessingStatus.ProcessSucessfull);
            Played();
            return CommandProcessingStatus.ProcessSucessfull;
        }

        private void Played()
        {
            // Only the call that brings the count back to zero reports, so with overlapping sends
            // the last one to finish reports once.
            if (Interlocked.Decrement(ref _pendingCommands) == 0)
            {
                Report(CommandProcessingStatus.AllCommandsProcessed);
            }
        }

        // A tone has no command object, so the callbacks are given none.
        private void Report(CommandProcessingStatus status)
        {
            foreach (ICommandProcessorCallback commandProcessorCallback in _commandProcessorCallbacks)
            {
                commandProcessorCallback.CommandProcessed(status, null);
            }
        }

        private IEnumerable<byte> GetAddresses(EnumEarSide earSide)
        {
            var addresses = new List<byte>();
            // Both takes both branches, Left takes only the left address and Right takes only the
            // right one.
            if (earSide != EnumEarSide.Right)
            {
                addresses.Add(_configurationManager.AcousticAddressLeft);
            }
            if (earSide != EnumEarSide.Left)
            {
                addresses.Add(_configurationManager.AcousticAddressRight);
            }
            // Zero addresses are dropped and a shared address is played only once: left 5 and
            // right 5 give a single tone.
            addresses = addresses.Where(address => address != 0).Distinct().ToList();
            if (addresses.Count == 0)
            {
                // This is the same value that SaveAcousticPairingAddress sets from the left or
                // right address.
                addresses.Add(ConfigurationManager.Instance.PairingAdress);
            }
            return addresses;
        }

        private static byte GetEqualizerCommand(EnumFourBandEqualizer band, int step)
        {
            // Each band has 8 consecutive codes starting at its Value1 member, and the step 0..7
            // is added to that base. Any band value other than Band1 to Band3 uses band 4.
            switch (band)
            {
                case EnumFourBandEqualizer.Band1:
                    return (byte)((byte)CommandEqualizerBand1.WriteRW_EqualizerBand1Value1 + step);
                case EnumFourBandEqualizer.Band2:
                    return (byte)((byte)CommandEqualizerBand2.WriteRW_EqualizerBand2Value1 + step);
                case EnumFourBandEqualizer.Band3:
                    return (byte)((byte)CommandEqualizerBand3.WriteRW_EqualizerBand3Value1 + step);
                default:
                    return (byte)((byte)CommandEqualizerBand4.WriteRW_EqualizerBand4Value1 + step);
            }
        }

        private static int Clamp(int value, int minimum, int maximum)
        {
            // Math.Min caps the value at maximum, and Math.Max then raises it to at least minimum.
            return Math.Max(minimum, Math.Min(maximum, value));
        }
    }
}
