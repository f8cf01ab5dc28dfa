/*
 * Routes each hearing-instrument command either over the acoustic channel or over Bluetooth LE,
 * chosen per call by IsAcousticMode, which starts as true. Acoustic sends return a
 * CommandProcessingStatus at once; it is passed, with a closure that repeats the same call, to
 * ArcCommandProcessorEventHandler subscribers. BLE sends return nothing here: their status comes
 * back later through CommandProcessed and is raised on CommandProcessorEventHandler. Volume
 * changes are also written into the current program when the app is connected. Listeners should
 * register before sending, because a status raised with no subscriber is dropped.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Acoustic.Core.BusinessLayer.DeviceAccess;
using Autofac;
using BluetoothLE.Core.BusinessLayer.DeviceAccess;
using BluetoothLE.Core.BusinessLayer.Manager;
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Utilities;
using GalneNix;
using GalneNix.ApplicationLayer.Utilities;
using GalneNix.Models.EventArgs;
using GalneNix.Services;
using TeleCare.Models;

namespace MyHearing.Core
{
    public class DeviceAccess : IDeviceAccess, ICommandProcessorCallback
    {
        private readonly IAcousticDeviceAccess _acousticDeviceAccess;
        private readonly IBleDeviceAccess _bleDeviceAccess;
        private readonly IHiCommunicationNotifier _communicationNotifier;
        private readonly CommandUtils _commandUtils;
        private readonly IProgramManager _programManager;
        /// <summary>
        /// Unlike the other dependencies, this one is not a constructor parameter; it is taken from
        /// the global container when the object is built.
        /// </summary>
        private SoundBalanceUtils _soundbalanceUtils;
        private IFoundationConfigurationManager _foundationConfigurationManager;
        private readonly IHearingDeviceService _deviceSelectionService;
        private readonly FirmwareVolumeTuning _firmwareVolumeTuning;

        /// <summary>
        /// Read afresh by every Send method, so changing it only affects later calls, including
        /// retries of earlier acoustic commands.
        /// </summary>
        public bool IsAcousticMode { get; set; }

        private event EventHandler<CommandProcessingStatus> CommandProcessorEventHandler;
        public event EventHandler<EventArgs> ArcCommandProcessorEventHandler;
        private event EventHandler<HiCommunicationStatus> _communicationStatusChanged;


        public DeviceAccess(IBleDeviceAccess bleDeviceAccess,
            IAcousticDeviceAccess acousticDeviceAccess,
            IHiCommunicationNotifier communicationNotifier,
            CommandUtils commandUtils,
            IProgramManager programManager,
            IFoundationConfigurationManager foundationConfigurationManager,
            IHearingDeviceService deviceSelectionService, 
            FirmwareVolumeTuning firmwareVolumeTuning)
        {
            _bleDeviceAccess = bleDeviceAccess;
            _acousticDeviceAccess = acousticDeviceAccess;
            _communicationNotifier = communicationNotifier;
            _commandUtils = commandUtils;
            _programManager = programManager;
            _foundationConfigurationManager = foundationConfigurationManager;
            // The container must already be built and hold a SoundBalanceUtils registration when
            // DeviceAccess is constructed, otherwise Autofac throws here.
            _soundbalanceUtils = AppContainer.Container.Resolve<SoundBalanceUtils>();
            _deviceSelectionService = deviceSelectionService;
            _firmwareVolumeTuning = firmwareVolumeTuning;
            IsAcousticMode = true;
        }

        /// <summary>
        /// Called back for BLE commands; only the status is forwarded, and the command itself is
        /// not passed on.
        /// </summary>
        public void CommandProcessed(CommandProcessingStatus commandProcessingStatus, ICommand command)
        {
            OnBleCommandProcessed(commandProcessingStatus);
        }

        public void RegisterForCommandProcessingStatus(EventHandler<CommandProcessingStatus> eventHandler)
        {
            // Removing first makes registration idempotent: registering the same handler twice
            // still leaves one subscription, so each status reaches it once. Removing a handler
            // that is not subscribed does nothing.
            CommandProcessorEventHandler -= eventHandler;
            CommandProcessorEventHandler += eventHandler;
        }
        public void RegisterForArcCommandProcessingStatus(EventHandler<EventArgs> eventHandler)
        {
            ArcCommandProcessorEventHandler -= eventHandler;
            ArcCommandProcessorEventHandler += eventHandler;
        }

        public void SendProgramCommand(int programNumber)
        {
            if (IsAcousticMode)
            {
                // The retry closure calls the public method again, so it re-checks IsAcousticMode
                // and may go out over BLE if the mode has changed in the meantime.
                var result = _acousticDeviceAccess.SendClusterCommand(programNumber, EnumEarSide.Both);
                OnCommandProcessed(result,
                    () => { SendProgramCommand(programNumber); });
            }
            else
                _bleDeviceAccess.SendProgramCommand((byte)programNumber, SoundIndicator.NO_SOUND);
        }

        public void SendVolumeCommand(int volume)
        {
            if (IsAcousticMode)
            {
                // A volume of zero is treated as mute. Without Bluetooth, or on older firmware, a
                // receiver mute command takes the place of the volume command; otherwise volume 0
                // itself is sent.
                if (volume == 0)
                {
                    if (!_deviceSelectionService.BluetoothEnabled  || _firmwareVolumeTuning.IsLowerVersionFirmware())
                    {
                        var receiverResult = _acousticDeviceAccess.SendReceiverMuteCommand((int)EnumAcousticMuteUnmuteValues.Mute, EnumEarSide.Both);
                        OnCommandProcessed(receiverResult, () => { SendVolumeCommand(volume); });
                    }
                    else
                    {
                        var result = _acousticDeviceAccess.SendVolumeCommand(volume, EnumEarSide.Both);
                        OnCommandProcessed(result, () => { SendVolumeCommand(volume); });
                    }
                }
                else
                {
                    // Without Bluetooth or with older firmware the receiver is unmuted first, in case
                    // an earlier zero volume muted it; the volume command below is still sent in either case.
                    if (!_deviceSelectionService.BluetoothEnabled  || _firmwareVolumeTuning.IsLowerVersionFirmware())
                    {
                        var receiverResult = _acousticDeviceAccess.SendReceiverMuteCommand((int)EnumAcousticMuteUnmuteValues.Unmute, EnumEarSide.Both);
                        OnCommandProcessed(receiverResult, () => { SendVolumeCommand(volume); });
                    }
                    // Older firmware is sent one step lower: a requested volume of 5 goes out as
                    // 4, while newer firmware gets 5. When the unmute above also ran, subscribers
                    // get two status events, and each event's retry repeats the whole method.
                    if (_firmwareVolumeTuning.IsLowerVersionFirmware())
                    {
                        var result = _acousticDeviceAccess.SendVolumeCommand(volume-1, EnumEarSide.Both);
                        OnCommandProcessed(result, () => { SendVolumeCommand(volume); });
                    }
                    else
                    {
                        var result = _acousticDeviceAccess.SendVolumeCommand(volume, EnumEarSide.Both);
                        OnCommandProcessed(result, () => { SendVolumeCommand(volume); });
                    }
                }
            }
            else
            {
                if (volume == 0)
                {
                    // Over BLE, older firmware is muted for zero rather than sent volume 0.
                    // Non-zero volumes go out unchanged here, with no one-step offset.
                    if (_firmwareVolumeTuning.IsLowerVersionFirmware())
                    {
                        _bleDeviceAccess.SendReceiverMuteCommand((byte)EnumAcousticMuteUnmuteValues.Mute);
                    }
                    else
                    {
                        _bleDeviceAccess.SendVolumeCommand((byte)volume, EnumEarSide.Both);
                    }
                }
                else
                {
                    if (_firmwareVolumeTuning.IsLowerVersionFirmware())
                        _bleDeviceAccess.SendReceiverMuteCommand((byte)EnumAcousticMuteUnmuteValues.Unmute);
                    _bleDeviceAccess.SendVolumeCommand((byte)volume, EnumEarSide.Both);
                }
            }
            // Runs in both modes and whatever status the acoustic send returned. The saved value
            // is the byte cast of the requested volume, not the lowered value sent to older
            // firmware.
            SaveVolumeInAcousticMode((byte)volume);
        }

        public void SendTinnitusVolumeCommand(int tinnitusVolume)
        {
            if (IsAcousticMode)
            {
                var result = _acousticDeviceAccess.SendTinnitusVolumeCommand(tinnitusVolume, EnumEarSide.Both);
                OnCommandProcessed(result, () => { SendTinnitusVolumeCommand(tinnitusVolume); });
            }
            else
                _bleDeviceAccess.SendTinnitusVolumeCommand((byte)tinnitusVolume);
        }

        public void SendSoundBalanceCommand(int soundBalance)
        {
            if (IsAcousticMode)
            {
                var result = _acousticDeviceAccess.SendSoundBalanceCommand(soundBalance, EnumEarSide.Both);
                OnCommandProcessed(result, () => { SendSoundBalanceCommand(soundBalance); });
            }
            else
                _bleDeviceAccess.SendSoundControlCommand((byte)soundBalance);
        }

        public void SendSlnfCommand(int slnfCmdId)
        {
            if (IsAcousticMode)
            {
                var result = _acousticDeviceAccess.SendSlnfCommand(slnfCmdId, EnumEarSide.Both);
                OnCommandProcessed(result, () => { SendSlnfCommand(slnfCmdId); });
            }
            else
                _bleDeviceAccess.SendSlnfCommand((byte)slnfCmdId);
        }

        public void SendIZoomCommand(int iZoom)
        {
            if (IsAcousticMode)
            {
                var result = _acousticDeviceAccess.SendIZoomCommand(iZoom, EnumEarSide.Both);
                OnCommandProcessed(result, () => { SendIZoomCommand(iZoom); });
            }
            else
                _bleDeviceAccess.SendIZoomCommand((byte)iZoom);
        }

        public void SendReceiverMuteCommand(int muteState)
        {
            if (IsAcousticMode)
            {
                var result = _acousticDeviceAccess.SendReceiverMuteCommand(muteState, EnumEarSide.Both);
                OnCommandProcessed(result, () => { SendReceiverMuteCommand(muteState); });
            }
            else
                _bleDeviceAccess.SendReceiverMuteCommand((byte)muteState);
        }

        /// <summary>
        /// Only sent over BLE; in acoustic mode the call does nothing.
        /// </summary>
        public void SendNeleCommand(byte value)
        {
            if (!IsAcousticMode)
            {
                _bleDeviceAccess.SendNeleCommand(value);
            }
        }

        public void SendFourBandEqualizerCommand(IDictionary<EnumFourBandEqualizer, int> fourBand)
        {
            // Marks communication as busy before either path runs; nothing in this class sets it
            // back.
            _communicationNotifier.UpdateHiCommunicationNotifierToBusy();
            if (IsAcousticMode)
            {
                var fourBandEqualizerUtils = new FourBandEqualizerUtils();
                // Normalisation is applied in acoustic mode only. Because the parameter is
                // reassigned before the closure is created, a retry passes the already-normalised
                // values and normalises them again.
                fourBand = fourBandEqualizerUtils.GetNormalisedFourBandValues(fourBand);
                var result = _acousticDeviceAccess.SendFourBandEqualizerCommand(fourBand, EnumEarSide.Both);
                OnCommandProcessed(result, () => { SendFourBandEqualizerCommand(fourBand); });
            }
            else
                _bleDeviceAccess.SendFourBandEqualizerCommand(fourBand, EnumEarSide.Both);
        }

        /// <summary>
        /// In acoustic mode the commands are sent in a fixed order: program, sound balance, iZoom
        /// if it is given, SLNF, then volume. The sequence stops at the first status that is not
        /// Accepted, and only that status is reported. Its retry resends the whole sequence from
        /// the program step. A fully accepted run raises no event.
        /// </summary>
        public void SendDeviceSettings(int program, int volume, int soundBalance, int slnf, int? iZoom)
        {
            _communicationNotifier.UpdateHiCommunicationNotifierToBusy();
            if (IsAcousticMode)
            {
                var result = _acousticDeviceAccess.SendClusterCommand(program, EnumEarSide.Both);
                if (result != CommandProcessingStatus.Accepted)
                {
                    OnCommandProcessed(result,
                        () => { SendDeviceSettings(program, volume, soundBalance, slnf, iZoom); });
                    return;
                }
                // The acoustic channel gets a value converted by SoundBalanceUtils. The BLE path
                // below converts instead with CommandUtils against the stored settings of the
                // requested program.
                byte convertedSoundbalance = _soundbalanceUtils.GetSoundBalanceAcousticValue(soundBalance);
                result = _acousticDeviceAccess.SendSoundBalanceCommand(convertedSoundbalance, EnumEarSide.Both);
                if (result != CommandProcessingStatus.Accepted)
                {
                    OnCommandProcessed(result,
                        () => { SendDeviceSettings(program, volume, soundBalance, slnf, iZoom); });
                    return;
                }
                if (iZoom != null)
                {
                    result = _acousticDeviceAccess.SendIZoomCommand(iZoom.Value, EnumEarSide.Both);
                    if (result != CommandProcessingStatus.Accepted)
                    {
                        OnCommandProcessed(result,
                            () => { SendDeviceSettings(program, volume, soundBalance, slnf, iZoom); });
                        return;
                    }
                }
                result = _acousticDeviceAccess.SendSlnfCommand(slnf, EnumEarSide.Both);
                if (result != CommandProcessingStatus.Accepted)
                {
                    OnCommandProcessed(result,
                        () => { SendDeviceSettings(program, volume, soundBalance, slnf, iZoom); });
                    return;
                }
                // The volume here is sent as given, without the mute handling, the firmware offset
                // or the saving done by SendVolumeCommand.
                result = _acousticDeviceAccess.SendVolumeCommand(volume, EnumEarSide.Both);
                if (result != CommandProcessingStatus.Accepted)
                {
                    OnCommandProcessed(result,
                        () => { SendDeviceSettings(program, volume, soundBalance, slnf, iZoom); });
                    return;
                }
            }
            else
            {
                var convertedSoundbalance = _commandUtils.GetSoundBalanceValue(soundBalance, _programManager.GetProgram(program));
                // BLE commands are queued one after another without checking results; their
                // statuses come back later through CommandProcessed.
                _bleDeviceAccess.SendProgramCommand((byte)program, SoundIndicator.NO_SOUND);
                _bleDeviceAccess.SendSoundControlCommand(convertedSoundbalance);
                if(iZoom != null)
                    _bleDeviceAccess.SendIZoomCommand((byte)iZoom);
                _bleDeviceAccess.SendSlnfCommand((byte)slnf);
                _bleDeviceAccess.SendVolumeCommand((byte)volume);
            }
            
        }

        private void OnBleCommandProcessed(CommandProcessingStatus commandProcessingStatus)
        {
            CommandProcessorEventHandler?.Invoke(this, commandProcessingStatus);
        }

        /// <summary>
        /// The args carry both the status and the retry action. A subscriber decides whether to
        /// call the retry, for example after a status other than Accepted.
        /// </summary>
        private void OnCommandProcessed(CommandProcessingStatus commandProcessingStatus, Action callBack)
        {
            // With no subscriber the status and its retry are discarded, so acoustic failures go
            // unnoticed.
            if (ArcCommandProcessorEventHandler != null)
            {
                var args = new CommandProcessStatusEventArgs(commandProcessingStatus, callBack);
                ArcCommandProcessorEventHandler.Invoke(this, args);
            }
        }

        public void SendObleVolumeCommand(int volume, EnumObleMuteState muteStat)
        {
            if (!IsAcousticMode)
            {
                // Only sent over BLE; ignored in acoustic mode, and the volume is not saved to the
                // program.
                _bleDeviceAccess.SendObleVolumeCommand((byte)volume, muteStat);
            }
        }
        /// <summary>
        /// Despite its name it runs in both modes, but only while the app is Connected. It writes
        /// the same value to the left and right volume of the current program and persists it. If
        /// no program matches CurrentProgram, nothing is saved.
        /// </summary>
        private void SaveVolumeInAcousticMode(byte value)
        {
            if (_foundationConfigurationManager.AppMode == EnumAppMode.Connected)
            {
                var program = _programManager.GetProgram(_foundationConfigurationManager.CurrentProgram);
                if (program != null)
                {
                    program.VcValueLeft = value;
                    program.VcValueRight = value;
                    _programManager.SaveProgram(program);
                }
            }
        }

    }

}
