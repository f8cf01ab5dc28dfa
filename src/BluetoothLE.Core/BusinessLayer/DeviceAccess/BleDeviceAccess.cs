/*
 * Every public Send... method differs only in the Command it builds and the persistence action it
 * hands over. Each one funnels into Send, which appends the work to one shared task chain under a
 * lock. Execute then does the write, the persistence and the success report. A shared counter of
 * queued commands decides when AllCommandsProcessed goes out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BluetoothLE.Core.BusinessLayer.Commands;
using BluetoothLE.Core.BusinessLayer.Communication;
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.DeviceAccess
{
    /// <summary>
    /// Builds each command as a Command for CommandFactory and runs it through BleCommandManager.
    /// Commands are chained, so a command starts only when the one before it has finished: the aids
    /// take one write at a time, and a program change reaches them before the settings that follow
    /// it. After a successful write the value is stored through ICommandPersistence where it keeps
    /// one (program, volume, tinnitus, sound control, receiver mute). Each written command is reported to the
    /// command processor callbacks, and AllCommandsProcessed once no command is left.
    /// </summary>
    public class BleDeviceAccess : IBleDeviceAccess
    {
        private const string LogTag = "BleDeviceAccess";
        private readonly IBleCommandManager _bleCommandManager;
        private readonly ICommandPersistence _commandPersistence;
        private readonly ILogger _logger;
        private readonly IEnumerable<ICommandProcessorCallback> _commandProcessorCallbacks;
        /// <summary>
        /// Guards both _lastCommand and _pendingCommands, so appending to the chain and counting it
        /// happen as one step.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Starts as an already-completed task, so the first command runs at once without a special
        /// case.
        /// </summary>
        private Task _lastCommand = Task.FromResult(true);
        /// <summary>
        /// Commands queued but not yet finished: raised in Send before queueing, lowered at the end
        /// of Execute.
        /// </summary>
        private int _pendingCommands;

        public BleDeviceAccess(IBleCommandManager bleCommandManager, ICommandPersistence commandPersistence, ILogger logger,
            IEnumerable<ICommandProcessorCallback> commandProcessorCallbacks)
        {
            _bleCommandManager = bleCommandManager;
            _commandPersistence = commandPersistence;
            _logger = logger;
            _commandProcessorCallbacks = commandProcessorCallbacks;
        }

        public Task SendProgramCommand(byte program, SoundIndicator soundIndicator)
        {
            return Send(new Command(EnumCommand.Program, program, soundIndicator),
                () => _commandPersistence.SaveProgramValue(program));
        }

        public Task SendVolumeCommand(byte volume)
        {
            // The one-argument overload means both ears, which takes the both-ears persistence
            // branch below.
            return SendVolumeCommand(volume, EnumEarSide.Both);
        }

        /// <summary>
        /// Both stores the volume for both ears, one side for that ear only.
        /// </summary>
        public Task SendVolumeCommand(byte volume, EnumEarSide hiSide)
        {
            return Send(new Command(EnumCommand.Volume, volume, hiSide), () =>
            {
                if (EnumEarSide.Both == hiSide)
                {
                    _commandPersistence.SaveVolumeValue(volume);
                }
                else
                {
                    _commandPersistence.SaveVolumeValue(volume, hiSide);
                }
            });
        }

        public Task SendTinnitusVolumeCommand(byte tinnitusVolume)
        {
            return Send(new Command(EnumCommand.Tinitus, tinnitusVolume),
                () => _commandPersistence.SaveTinnitusVolumeValue(tinnitusVolume));
        }

        public Task SendSoundControlCommand(byte soundControl)
        {
            return Send(new Command(EnumCommand.SoundBalance, soundControl),
                () => _commandPersistence.SaveSoundControlValue(soundControl));
        }

        public Task SendSlnfCommand(byte slnfState)
        {
            // A null persist action stores nothing after a successful write, but the command is
            // still reported as processed.
            return Send(new Command(EnumCommand.Slnf, slnfState), null);
        }

        public Task SendIZoomCommand(byte iZoom)
        {
            return Send(new Command(EnumCommand.IntelliZoom, iZoom), null);
        }

        public Task SendReceiverMuteCommand(byte muteState)
        {
            return Send(new Command(EnumCommand.RecMute, muteState),
                () => _commandPersistence.SaveReceiverMuteValue(muteState));
        }

        public Task SendNeleCommand(byte neleState)
        {
            return Send(new Command(EnumCommand.Nele, neleState), null);
        }

        public Task SendFourBandEqualizerCommand(IDictionary<EnumFourBandEqualizer, int> fourBandValues, EnumEarSide hiSide)
        {
            return Send(new Command(EnumCommand.FourBandEqualizer, fourBandValues, hiSide), null);
        }

        public Task SendObleVolumeCommand(byte volumeLevel, EnumObleMuteState muteState)
        {
            return Send(new Command(EnumCommand.ObleVolume, volumeLevel, muteState), null);
        }

        public Task SendAcousticPairingCommand(byte acousticAddress, EnumEarSide hiSide)
        {
            return Send(new Command(EnumCommand.AcousticPairing, acousticAddress, hiSide), null);
        }

        public Task SendRfKeepAliveCommand(byte sessionTimeOutCode)
        {
            return Send(new Command(EnumCommand.RfKeepAlive, sessionTimeOutCode), null);
        }

        /// <summary>
        /// persist may be null and runs only after the aids accepted the write.
        /// </summary>
        private Task Send(Command command, Action persist)
        {
            lock (_lock)
            {
                _pendingCommands++;
                // ContinueWith starts Execute however the previous command ended. Unwrap makes the
                // chained task finish only when Execute's own task finishes, not as soon as
                // Execute has started. Without Unwrap, the next command could begin while this one
                // is still writing. TaskScheduler.Default runs the continuation on the thread
                // pool.
                _lastCommand = _lastCommand.ContinueWith(previous => Execute(command, persist),
                    TaskScheduler.Default).Unwrap();
                // The caller gets the task of its own command; commands sent later are chained
                // after it.
                return _lastCommand;
            }
        }

        private async Task Execute(Command command, Action persist)
        {
            try
            {
                // On a false result nothing is persisted or reported for this command, but the
                // pending counter is still lowered below.
                if (await _bleCommandManager.ExecuteCommand(command))
                {
                    // Storing follows the write, so the stored values hold only what the aids
                    // accepted.
                    persist?.Invoke();
                    Report(CommandProcessingStatus.ProcessSucessfull, command);
                }
                else
                {
                    _logger.Log(LogTag, "Command " + command.CommandType + " was not written");
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the write, the persistence or the success report are logged to
                // file and not rethrown, so this command's task completes normally.
                _logger.File(LogTag, "Exception occured in " + command.CommandType + " command\n" + exception.Message + "\n" + exception.StackTrace);
            }
            lock (_lock)
            {
                // The counter is lowered under the lock, so a Send running at the same time is
                // counted before the check. Only the command that brings the count to 0 goes on to
                // report. For example, three commands queued together report AllCommandsProcessed
                // once, after the third; a fourth sent before then keeps the count above 0.
                if (--_pendingCommands > 0)
                {
                    return;
                }
            }
            // Sent outside the lock, with the last finished command, even when that command was
            // not written.
            Report(CommandProcessingStatus.AllCommandsProcessed, command);
        }

        private void Report(CommandProcessingStatus status, ICommand command)
        {
            // Callbacks run one after another on the thread that finished the command, in the
            // order the enumerable yields them.
            foreach (ICommandProcessorCallback commandProcessorCallback in _commandProcessorCallbacks)
            {
                commandProcessorCallback.CommandProcessed(status, command);
            }
        }
    }
}
