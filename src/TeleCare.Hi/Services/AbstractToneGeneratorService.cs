/*
 * Turns hearing-device settings, pairing requests and equalizer positions into command bytes and
 * sends them through an IPlayer via CommandSender. Speaker state comes from the status notifier:
 * the constructor registers for changes and seeds the headset and volume flags from the returned
 * status, and later notifications keep them current. Public sends pass through
 * CannotProceedPlayingTones and, on most paths, a volume check that either runs the send at once
 * or hands it to warning subscribers as a deferred callback. Multi-part sends wrap their partial
 * commands in Sending and Idle status events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ARC.Core;

using Telravio.Core.Logging;

using TeleCare.Hi.Builder;
using TeleCare.Hi.Commands;
using TeleCare.Hi.Types;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Services
{
    public abstract class AbstractToneGeneratorService : IToneGeneratorService, IHiCommunicationNotifier
    {
        private readonly IPairingChannelService _pairingChannelService;
        private readonly ISpeakerStatusChangedNotifier _speakerStatusChangedNotifier;
        /// <summary>
        /// These flags are written by the speaker-status handlers and read by
        /// CannotProceedPlayingTones and the volume check. They are false until the constructor
        /// seeds them.
        /// </summary>
        private bool _headsetIsConnected;
        private bool _volumeIsOptimal;
        private bool _volumeIsTooHigh;
        private byte randomPairingAdress;

        /// <summary>
        /// This event is private, so outside code can subscribe only through
        /// RegisterForStatusChanged.
        /// </summary>
        private event EventHandler<HiCommunicationStatus> CommunicationStatusChanged;
        public event EventHandler<HiCommunicationWarning> CommunicationWarningOccurred;

        protected IPlayer Player { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so this range built from 0 to 15
        /// already exists when the constructor hands it to the pairing channel service.
        /// </summary>
        public readonly IEnumerable<PairingChannel<int>> AvailablePairingChannels = PairingChannel<int>.FromIntegerRange(0, 15);

        protected AbstractToneGeneratorService(IPlayer player, IPairingChannelService pairingChannelService, ISpeakerStatusChangedNotifier speakerStatusChangedNotifier)
        {
            Player = player;
            _pairingChannelService = pairingChannelService;
            _pairingChannelService.PairingChannels = AvailablePairingChannels;
            _speakerStatusChangedNotifier = speakerStatusChangedNotifier;
            
            SetupSpeakerStatusChangedNotifier();
        }
        
        private void SetupSpeakerStatusChangedNotifier()
        {
            // Registration returns the current status, so the flags are valid right after
            // construction and not only after the first change.
            var speakerStatus = _speakerStatusChangedNotifier.RegisterForSpeakerStatusChanged(OnSpeakerStatusChanged);
            _headsetIsConnected = speakerStatus.Change == SpeakerStatusChange.HeadsetConnected;
            HandleVolumeChange(speakerStatus);
        }
        
        /// <summary>
        /// Headset events only toggle the connection flag and leave the volume flags as they are.
        /// Volume events only refresh the volume flags. Any other kind of change is ignored.
        /// </summary>
        private void OnSpeakerStatusChanged(object sender, SpeakerStatus speakerStatus)
        {
            switch (speakerStatus.Change)
            {
                case SpeakerStatusChange.HeadsetConnected:
                    _headsetIsConnected = true;
                    break;
                case SpeakerStatusChange.HeadsetDisconnected:
                    _headsetIsConnected = false;
                    break;
                case SpeakerStatusChange.VolumeChanged:
                    HandleVolumeChange(speakerStatus);
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Both flags come from the same reading, so they always describe one volume value.
        /// </summary>
        private void HandleVolumeChange(SpeakerStatus speakerStatus)
        {
            var speakerVolume = speakerStatus.CurrentVolume;
            _volumeIsOptimal = IsSpeakerVolumeOptimal(speakerVolume);
            _volumeIsTooHigh = IsVolumeTooHigh(speakerVolume);
        }

        private CommandSLNF GetSNLFEnumValueWorkaround(CommandSLNF enumValue)
        {
            return (CommandSLNF)74;
        }

        /// <summary>
        /// The volume check wraps the whole multi-part sequence. A volume outside the optimal range
        /// therefore yields a single warning whose callback replays every partial command, rather
        /// than one warning per part.
        /// </summary>
        public void SendHearingDeviceSetting( int program, int volume, int balance, int? zoom, string direction )
        {
            if (CannotProceedPlayingTones())
                return;

            SendCommandWithDeviceVolumeCheck(() => SendHearingDeviceSettingWithPartialCommands(program, volume, balance, zoom, direction));
        }

        /// <summary>
        /// The derived address is stored in ConfigurationManager and returned even when the pairing
        /// send was skipped by the headset guard or deferred to a warning callback.
        /// </summary>
        public byte PairHiWithPairingChannel(int channel, EnumDeviceBrand brand)
        {
            var pairingAddress = GetPairingAddress( channel , brand );
            
            PairDeviceWithPairingAddress(pairingAddress);

            ConfigurationManager.Instance.PairingAdress = pairingAddress;

            return pairingAddress;
        }

        /// <summary>
        /// A channel number outside the list leaves the address at 0. For example, channel 16 or -1
        /// returns 0 for any brand.
        /// </summary>
        private byte GetPairingAddress( int pairingNumber, EnumDeviceBrand brand)
        {
            byte pairingAdress = 0;
            var pairingAddressList = GetPairingAddressList( brand );
            
            if (Enumerable.Range(0, pairingAddressList.Count).Contains(pairingNumber))
            {
                pairingAdress = (byte)pairingAddressList[pairingNumber];
            }

            return pairingAdress;
        }

        /// <summary>
        /// Builds brand*16 plus 0 through 15, so each brand owns its own block; brand value 2 gives
        /// 32 to 47. The byte cast keeps only the low eight bits, so brand values of 16 or more
        /// wrap into the blocks of lower values.
        /// </summary>
        public static IList<byte> GetPairingAddressList(EnumDeviceBrand brand)
        {
            var list = new List<byte>();

            for (byte i = 0; i <= 15; i++)
            {
                //nimmt die Brand*16, sodass Brands nicht überlappen
                var pairingAdress = (byte) (i + ((int) brand*0x10));
                list.Add(pairingAdress);
            }
            return list;
        }

        /// <summary>
        /// The headset guard runs here. The player null check and the volume check follow in
        /// SendPairingCommandWithVolumeCheck.
        /// </summary>
        public void PairDeviceWithPairingAddress(byte pairingAddress)
        {
            if (CannotProceedPlayingTones())
                return;

            SendPairingCommandWithVolumeCheck(pairingAddress);
        }


        #region Send Hearing Device Settings
        /// <summary>
        /// Public single-setting sends pass the byte overload of SendCommandWithDeviceVolumeCheck
        /// as the Action&lt;byte&gt;, so each one runs its own headset, player and volume checks.
        /// The partial-command variants below pass SendCommand instead, which skips the volume
        /// check.
        /// </summary>
        public void SendVolumeLevel(int volumeLevel)
        {
            SendVolumeLevel(volumeLevel, SendCommandWithDeviceVolumeCheck);
        }

        public void SendProgram(int programNumber)
        {
            SendProgram(programNumber, SendCommandWithDeviceVolumeCheck);
        }

        public void SendTinnitus(int tinnitusLevel)
        {
            SendTinnitus(tinnitusLevel, SendCommandWithDeviceVolumeCheck);
        }

        public void SendSoundBalance(int balanceLevel)
        {
            SendSoundBalance(balanceLevel, SendCommandWithDeviceVolumeCheck);
        }

        public void SendIZoom(int zoomLevel)
        {
            SendIZoom(zoomLevel, SendCommandWithDeviceVolumeCheck);
        }

        public void SendSNLF(string enumValueText)
        {
            SendSNLF(enumValueText, SendCommandWithDeviceVolumeCheck);
        }

        /// <summary>
        /// The int spatial converts to int? for the zoom parameter. The called overload repeats the
        /// headset guard, so CannotProceedPlayingTones runs twice per call.
        /// </summary>
        public void SendHearingDeviceSetting(int program, int volume, int balance, int spatial)
        {
            if (CannotProceedPlayingTones())
                return;

            SendHearingDeviceSetting(program, volume, balance, spatial, null);
        }

        /// <summary>
        /// Passes a null zoom, so no zoom command is sent, and forwards the text as the direction
        /// used by the SNLF step.
        /// </summary>
        public void SendHearingDeviceSetting(int program, int volume, int balance, string SNLFEnumValueText)
        {
            if (CannotProceedPlayingTones())
                return;

            SendHearingDeviceSetting(program, volume, balance, null, SNLFEnumValueText );
        }

        /// <summary>
        /// Sends the fixed byte 90 under the headset, player and volume checks. SendUnMuteCommand
        /// does the same with 91.
        /// </summary>
        public void SendMuteCommand()
        {
            if (CannotProceedPlayingTones() || Player == null)
                return;

            SendCommandWithDeviceVolumeCheck(() => CommandSender.SendCommand((byte)90, Player));
        }

        public void SendUnMuteCommand()
        {
            if (CannotProceedPlayingTones() || Player == null)
                return;

            SendCommandWithDeviceVolumeCheck(() => CommandSender.SendCommand((byte)91, Player));
        }

        /// <summary>
        /// The order is program, balance, optional zoom, SNLF direction, then volume, and each part
        /// passes through SendCommand and its own headset guard. A null direction still sends the
        /// default SNLF byte 71, while a null zoom sends nothing.
        /// </summary>
        private void SendHearingDeviceSettingWithPartialCommands( int program, int volume, int balance, int? zoom, string direction)
        {
            var status = new HiCommunicationStatusBuilder()
                .WithType(HiCommunicationType.Sending)
                .Build();
            OnCommunicationStatusChanged(status);


            SendProgramAsPartialCommand(program);
            SendSoundBalanceAsPartialCommand(balance);

            if (zoom != null)
            {
                SendIZoomAsPartialCommand(zoom.Value);
            }


            SendSNLFAsPartialCommand(direction);
            SendVolumeLevelAsPartialCommand(volume);


            // Idle is raised even when every partial command returned early.
            var idleStatus = new HiCommunicationStatusBuilder()
                .WithType(HiCommunicationType.Idle)
                .Build();
            OnCommunicationStatusChanged(idleStatus);
        }



        private void SendVolumeLevelAsPartialCommand(int volumeLevel)
        {
            SendVolumeLevel(volumeLevel, SendCommand);
        }


        /// <summary>
        /// GetIndexForLevel clamps the index, so the list must have entries up to index 15. For
        /// example, level 20 uses index 15 and level -3 uses index 7.
        /// </summary>
        private void SendVolumeLevel(int volumeLevel, Action<byte> volumeAction)
        {
            var commandEnumList = CommandEnumList.GetVolumeLevelCommandEnumList();
            var index = GetIndexForLevel(volumeLevel);
            var volumeCommand = commandEnumList[index];

            volumeAction((byte)volumeCommand);

        }

        private void SendProgramAsPartialCommand(int programNumber)
        {
            SendProgram(programNumber, SendCommand);
        }

        private void SendProgram(int programNumber, Action<byte> programAction)
        {
            var commandEnumList = CommandEnumList.GetProgramCommandEnumList();
            // Programs wrap every six, so program 7 selects index 1. The C# remainder keeps the
            // sign of its left operand, so programNumber must not be negative or the index lands
            // outside the list.
            var programCommand = commandEnumList[programNumber % 6];

            programAction((byte)programCommand);

        }

        private void SendTinnitusAsPartialCommand(int tinnitusLevel)
        {
            SendTinnitus(tinnitusLevel, SendCommand);
        }

        private void SendTinnitus(int tinnitusLevel, Action<byte> tinnitusAction)
        {
            var commandEnumList = CommandEnumList.GetTinnitusVolumeLevelCommandEnumList();
            var index = GetIndexForLevel(tinnitusLevel);
            var tinnitusCommand = commandEnumList[index];

            tinnitusAction((byte)tinnitusCommand);
        }

        private void SendSoundBalanceAsPartialCommand(int balanceLevel)
        {
            SendSoundBalance(balanceLevel, SendCommand);
        }

        private void SendSoundBalance(int balanceLevel, Action<byte> soundBalanceAction)
        {
            // Balance is clamped to -8..7 and shifted by 8, so -8 maps to index 0, 0 to 8 and 7 to
            // 15. After clamping, the % 16 leaves the value unchanged.
            if (balanceLevel < -8)
            {
                balanceLevel = -8;
            }
            else if (balanceLevel > 7)
            {
                balanceLevel = 7;
            }

            var commandEnumList = CommandEnumList.GetSoundBalanceVolumeLevelCommandEnumList();
            var tinnitusCommand = commandEnumList[(8 + balanceLevel) % 16];

            soundBalanceAction((byte)tinnitusCommand);
        }

        private void SendIZoomAsPartialCommand(int zoomLevel)
        {
            SendIZoom(zoomLevel, SendCommand);
        }

        private void SendIZoom(int zoomLevel, Action<byte> zoomAction)
        {
            // Negative levels, -1 included, send nothing. Non-negative levels wrap every eleven,
            // so 13 selects index 2.
            if (zoomLevel == -1)
                return;	// return in case of zoom switched off

            if (zoomLevel < 0)
                return;
            var commandEnumList = CommandEnumList.GetIZoomCommandEnumList();
            var index = zoomLevel%11;
            var zoomCommand = commandEnumList[index];

            zoomAction((byte)zoomCommand);
        }

        private void SendSNLFAsPartialCommand(string enumValueText)
        {
            SendSNLF(enumValueText, SendCommand);
        }

        private void SendSNLF(string enumValueText, Action<byte> snlfAction)
        {
            // Null sends the fixed byte 71 at once. Text that is not a key of SlnfMapping.Commands
            // sends nothing and raises no warning.
            if (enumValueText == null)
            {
                snlfAction(71); 
                return;


            }
            if (!SlnfMapping.Commands.ContainsKey(enumValueText))
                return;
            
            var enumValue = SlnfMapping.Commands[enumValueText];
            snlfAction((byte)enumValue);


        }

        #endregion Send Hearing Device Settings
        #region Send Hearing Pairing Command

        /// <summary>
        /// With no player set, this returns silently without a warning. Otherwise the pairing
        /// request is sent as a deferred action under the volume check.
        /// </summary>
        private void SendPairingCommandWithVolumeCheck(byte pairingAddress)
        {
            if (Player == null)
                return;


            SendCommandWithDeviceVolumeCheck(() => CommandSender.SendPairingRequest(pairingAddress, Player));
        }



        #endregion Send Hearing Pairing Command

        /// <summary>
        /// This is the Action&lt;byte&gt; used by public single-setting sends. Overload resolution
        /// picks it over the Action overload because the target delegate takes a byte.
        /// </summary>
        private void SendCommandWithDeviceVolumeCheck(byte commandEnumByte)
        {
            if (CannotProceedPlayingTones() || Player == null)
                return;


            SendCommandWithDeviceVolumeCheck(() => CommandSender.SendCommand(commandEnumByte, Player));
        }

        /// <summary>
        /// Sends without the volume check. It is used inside sequences that were already
        /// volume-checked as a whole, and by SendEqualizerCommand.
        /// </summary>
        private void SendCommand(byte commandEnumByte)
        {
            if (CannotProceedPlayingTones() || Player == null)
                return;


            CommandSender.SendCommand(commandEnumByte, Player);
        }



        /// <summary>
        /// When volume is outside the optimal range, the action is not run here. It becomes the
        /// callback of a VolumeTooHigh or VolumeTooLow warning, and a warning subscriber decides
        /// whether to run it later. With no subscriber, the action never runs.
        /// </summary>
        private void SendCommandWithDeviceVolumeCheck( Action action )
        {
            if (!_volumeIsOptimal)
            {
                var warningType = _volumeIsTooHigh ? HiCommunicationWarningType.VolumeTooHigh : HiCommunicationWarningType.VolumeTooLow;
                var communicationWarning = new HiCommunicationWarningBuilder()
                    .WithType(HiCommunicationType.Idle)
                    .WithWarningType(warningType)
                    .WithCallbackToExecute(action)
                    .Build();

                OnCommunicationWarningOccurred(communicationWarning);
                return;
            }

            action();
        }
        

        /// <summary>
        /// Both volume checks use the 0.49 boundary of DeviceVolume. The warning type is chosen
        /// from this flag only after the optimal check has failed.
        /// </summary>
        private static bool IsVolumeTooHigh(double speakerVolume)
        {
            return DeviceVolume.DeviceVolumeFulfillMinLimit(speakerVolume, 0.49);
        }

        private bool IsSpeakerVolumeOptimal(double speakerVolume)
        {
            return DeviceVolume.IsDeviceVolumeInDesiredRange(speakerVolume, 0.49,
                1.0);
        }

        /// <summary>
        /// Every call raises one warning. With the headset flag false it raises
        /// ClearSpeakerConnected and returns false; otherwise it raises SpeakerConnected and
        /// returns true, and callers return early on true. Nested sends call it again, so one
        /// public call can raise several of these warnings.
        /// </summary>
        private bool CannotProceedPlayingTones()
        {
            if (!_headsetIsConnected)
            {
                var warningNoSpeaker = new HiCommunicationWarningBuilder()
                    .WithWarningType(HiCommunicationWarningType.ClearSpeakerConnected)
                    .Build();

                OnCommunicationWarningOccurred(warningNoSpeaker);
                return false;
            }

            var warning = new HiCommunicationWarningBuilder()
                .WithWarningType(HiCommunicationWarningType.SpeakerConnected)
                .Build();

            OnCommunicationWarningOccurred(warning);

            return true;
        }
        
        /// <summary>
        /// For example, -1 maps to 7, 16 maps to 15 and 9 stays 9.
        /// </summary>
        private static int GetIndexForLevel(int level)
        {
            if (level < 0)
                return 7;

            if (level > 15)
                return 15;

            return level;
        }



        /// <summary>
        /// The four band commands are wrapped in Sending and Idle statuses. Unlike the setting
        /// sends there is no volume check here, only the headset guard inside each SendCommand.
        /// </summary>
        public void SendFourBandEqualizer(DeviceBandEqualizer equalizer1, DeviceBandEqualizer equalizer2, DeviceBandEqualizer equalizer3,
            DeviceBandEqualizer equalizer4)
        {
            var status = new HiCommunicationStatusBuilder()
                .WithType(HiCommunicationType.Sending)
                .Build();
            OnCommunicationStatusChanged(status);


            SendEqualizerCommand(EnumBand.BAND1, equalizer1.Value);
            SendEqualizerCommand(EnumBand.BAND2, equalizer2.Value);
            SendEqualizerCommand(EnumBand.BAND3, equalizer3.Value);
            SendEqualizerCommand(EnumBand.BAND4, equalizer4.Value);


            var idleStatus = new HiCommunicationStatusBuilder()
                .WithType(HiCommunicationType.Idle)
                .Build();
            OnCommunicationStatusChanged(idleStatus);
        }

        /// <summary>
        /// A position missing from the band's dictionary is logged and replaced by 0, so key 0 must
        /// exist in every dictionary or the lookup fails. The default branch serves BAND4 and any
        /// other band value.
        /// </summary>
        public void SendEqualizerCommand(EnumBand band, int position)
        {
            byte commandEnum = 0;
            switch (band)
            {
                case EnumBand.BAND1:
                    if (!FourBandCommands.CommandEqualizerBand1Dictionary.ContainsKey(position))
                    {
                        Log.Error("Value for 1st band invalid");
                        position = 0;
                    }
                    commandEnum = (byte)FourBandCommands.CommandEqualizerBand1Dictionary[position];
                    break;
                case EnumBand.BAND2:
                    if (!FourBandCommands.CommandEqualizerBand2Dictionary.ContainsKey(position))
                    {
                        Log.Error("Value for 2nd band invalid");
                        position = 0;
                    }
                    commandEnum = (byte)FourBandCommands.CommandEqualizerBand2Dictionary[position];
                    break;
                case EnumBand.BAND3:
                    if (!FourBandCommands.CommandEqualizerBand3Dictionary.ContainsKey(position))
                    {
                        Log.Error("Value for 3rd band invalid");
                        position = 0;
                    }
                    commandEnum = (byte)FourBandCommands.CommandEqualizerBand3Dictionary[position];
                    break;
                default:
                    if (!FourBandCommands.CommandEqualizerBand4Dictionary.ContainsKey(position))
                    {
                        Log.Error("Value for 4th band invalid");
                        position = 0;
                    }
                    commandEnum = (byte)FourBandCommands.CommandEqualizerBand4Dictionary[position];
                    break;
            }

            SendCommand(commandEnum);
        }

        /// <summary>
        /// Removing first keeps a handler from being attached twice. Removing a handler that is not
        /// attached does nothing.
        /// </summary>
        public void RegisterForStatusChanged(EventHandler<HiCommunicationStatus> handler)
        {
            UnregisterOfStatusChanged(handler);
            CommunicationStatusChanged += handler;
        }

        public void UnregisterOfStatusChanged(EventHandler<HiCommunicationStatus> handler)
        {
            CommunicationStatusChanged -= handler;
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread, so a send continues only after every
        /// status subscriber has returned.
        /// </summary>
        private void OnCommunicationStatusChanged(HiCommunicationStatus statusToNotify)
        {
            if (CommunicationStatusChanged == null)
                return;

            CommunicationStatusChanged(this, statusToNotify);
        }


        public void RegisterForWarningOccurred(EventHandler<HiCommunicationWarning> handler)
        {
            UnregisterOfWarningOccurred(handler);
            CommunicationWarningOccurred += handler;
        }

        public void UnregisterOfWarningOccurred(EventHandler<HiCommunicationWarning> handler)
        {
            CommunicationWarningOccurred -= handler;
        }

        /// <summary>
        /// Warning subscribers run before the caller continues. A subscriber that invokes a
        /// warning's callback therefore re-enters the send path on the same thread.
        /// </summary>
        private void OnCommunicationWarningOccurred(HiCommunicationWarning communicationWarning)
        {
            if (CommunicationWarningOccurred == null)
                return;

            CommunicationWarningOccurred(this, communicationWarning);
        }
    }
}
