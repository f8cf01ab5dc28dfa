/*
 * Translates commands from the shared command layer into the BLE command objects that the
 * Bluetooth layer sends. It picks the concrete class from the command type and copies only the
 * fields that class's constructor takes. The class holds no state, so separate calls do not affect
 * each other.
 */
using BluetoothLE.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Commands;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    /// <summary>
    /// GetCommand is virtual, so a subclass can change or extend the mapping.
    /// </summary>
    public class CommandFactory
    {
        /// <summary>
        /// Maps a generic Command to its BLE form by its CommandType. A command that already is a
        /// BleCommand is returned as it is. Returns null when the input is neither or its type has
        /// no case here, so callers must check for null.
        /// </summary>
        public virtual BleCommand GetCommand(ICommand command)
        {
            // Both casts use as, so null input, or input of another type, yields null here instead
            // of throwing; null input therefore ends with a null result.
            var commandModel = command as Command;
            // bleCommand starts as the input itself when it is a BleCommand, and any matching case
            // below overwrites it.
            BleCommand bleCommand = command as BleCommand;
            if (commandModel != null)
            {
                // The switch has no default, so an unmatched command type leaves bleCommand as set
                // by the cast above.
                switch (commandModel.CommandType)
                {
                    // Most cases pass only Value1; Volume, FourBandEqualizer and AcousticPairing
                    // also pass HiSide to their constructors.
                    case EnumCommand.Aad:
                        bleCommand = new AadCommand(commandModel.Value1);
                        break;
                    case EnumCommand.Fb4H:
                        bleCommand = new GetFb4HFrame(commandModel.Value1);
                        break;
                    case EnumCommand.ConfigFile:
                        bleCommand = new GetConfigFileFrame(commandModel.Value1);
                        break;
                    // Passes the bond request, handle and side through unchanged, as
                    // BondingService builds them directly.
                    case EnumCommand.BondedDeviceAccess:
                        bleCommand = new BondedDeviceAccessCommand(commandModel.BondRequest,
                            commandModel.DeviceHandle,
                            commandModel.HiSide);
                        break;
                    case EnumCommand.Program:
                        // ProgramCommand additionally takes SoundIndicator from the model.
                        bleCommand = new ProgramCommand(commandModel.Value1, commandModel.SoundIndicator);
                        break;
                    case EnumCommand.Volume:
                        bleCommand = new VolumeCommand(commandModel.Value1, commandModel.HiSide);
                        break;
                    case EnumCommand.Tinitus:
                        bleCommand = new TinnitusVolumeCommand(commandModel.Value1);
                        break;
                    case EnumCommand.SoundBalance:
                        bleCommand = new SoundControlCommand(commandModel.Value1);
                        break;
                    case EnumCommand.Slnf:
                        bleCommand = new SlnfCommand(commandModel.Value1);
                        break;
                    case EnumCommand.IntelliZoom:
                        bleCommand = new IZoomCommand(commandModel.Value1);
                        break;
                    case EnumCommand.RecMute:
                        bleCommand = new ReceiverMuteCommand(commandModel.Value1);
                        break;
                    case EnumCommand.Nele:
                        bleCommand = new NeleCommand(commandModel.Value1);
                        break;
                    case EnumCommand.FourBandEqualizer:
                        // The equalizer is built from FourBandValues rather than Value1.
                        bleCommand = new FourBandEqualizerCommand(commandModel.FourBandValues, commandModel.HiSide);
                        break;
                    case EnumCommand.ObleVolume:
                        // ObleVolume does not use Value1 and is built from VolumeLevel and
                        // MuteState.
                        bleCommand = new ObleVolumeCommand(commandModel.VolumeLevel, commandModel.MuteState);
                        break;
                    case EnumCommand.AcousticPairing:
                        bleCommand = new AcousticPairingCommand(commandModel.Value1, commandModel.HiSide);
                        break;
                    case EnumCommand.RfKeepAlive:
                        bleCommand = new RfKeepAliveCommand(commandModel.Value1);
                        break;
                    case EnumCommand.RfOpMode:
                        bleCommand = new RfOpModeCommand(commandModel.Value1);
                        break;
                    case EnumCommand.TvBoxStream:
                        bleCommand = new TvBoxStreamCommand(commandModel.Value1);
                        break;
                }
            }
            // The result is whichever object was assigned last: a new BLE command, the input
            // itself, or null.
            return bleCommand;
        }
    }
}
