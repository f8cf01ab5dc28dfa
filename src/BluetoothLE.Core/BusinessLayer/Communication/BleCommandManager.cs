/*
 * Turns a generic ICommand into a BleCommand through CommandFactory and runs it on each paired
 * device of the command's side, either writing the command string or starting notifications on the
 * target characteristic. Callbacks resolved from the Autofac container at construction are told
 * when a BluetoothLeException aborts execution. After a run whose last sent command targets the
 * advanced-control characteristic, the active-program timer is started.
 */
using Autofac;
using BluetoothLE.Core.BusinessLayer.Commands;
using BluetoothLE.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.Logger;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public class BleCommandManager : IBleCommandManager
    {
        #region Private Members

        private const string LogTag = "BleCommandManager";
        private readonly IActiveProgramInfoManager _activeProgramInfoManager;
        private readonly IBleAdapter _bleAdapter;
        private readonly CommandFactory _commandFactory;
        private readonly ILogger _logger;
        private readonly IAppCenterTracker _appCenterTracker;
        /// <summary>
        /// Resolved once in the constructor; stays null when no ICommandProcessorCallback is
        /// registered, and then failures are reported to no one.
        /// </summary>
        private IEnumerable<ICommandProcessorCallback> _commandProcessorCallbacks;
        private readonly PairedHis _pairedHis;
        /// <summary>
        /// Last BleCommand sent to a device, kept across calls and checked after the loop to decide
        /// on starting the timer.
        /// </summary>
        private BleCommand _currentcommand;

        #endregion Private Members

        #region Constructor

        public BleCommandManager(IBleAdapter bleAdapter, CommandFactory commandFactory, PairedHis pairedHis,
            IActiveProgramInfoManager activeProgramInfoManager, ILogger logger, IAppCenterTracker appCenterTracker)
        {
            _bleAdapter = bleAdapter;
            _commandFactory = commandFactory;
            _activeProgramInfoManager = activeProgramInfoManager;
            _pairedHis = pairedHis;
            _logger = logger;
            _appCenterTracker = appCenterTracker;
            ResolveContainerObjects();
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="command">Command.</param>
        public async Task<bool> ExecuteCommand(ICommand command)
        {
            // Holds the result of the last device only; failures on earlier devices are tracked
            // separately so that a success on the second does not hide a failure on the first.
            var cmdExecutionStatus = false;
            // Example with two devices: the first write fails and the second succeeds, so
            // cmdExecutionStatus ends true, but anyDeviceFailed is true and the method returns
            // false.
            var anyDeviceFailed = false;
            var bleCommand = _commandFactory.GetCommand(command);
            if (null == bleCommand)
            {
                // No BleCommand for this command: nothing is sent and no callback is notified.
                return false;
            }

            try
            {
                _logger.Log(LogTag, "ExecuteCommand method is called");
                _logger.Log(LogTag, "ExecuteCommand for HI Side " + command.HiSide);
                // With an empty list the loop never runs and the method returns false, because
                // cmdExecutionStatus keeps its initial value.
                IList<IDevice> hiDevices = _pairedHis.GetList(command.HiSide);
                foreach (IDevice pairedHi in hiDevices)
                {
                    if (null != pairedHi)
                    {
                        // Service and characteristic are looked up again for each device on every
                        // call rather than cached.
                        IService service = await _bleAdapter.GetService(pairedHi, bleCommand.ServiceUuid);
                        ICharacteristic characteristic = await _bleAdapter.GetCharacteristic(service, bleCommand.CharacteristicUuid);
                        _currentcommand = bleCommand;
                        switch (bleCommand.Operation)
                        {
                            case EnumBleOperation.Write:
                                cmdExecutionStatus = await _bleAdapter.Write(characteristic, bleCommand.GetCommandString());
                                break;

                            case EnumBleOperation.Notify:
                                // Notify and Indicate both start notifications with a null
                                // callback, so this class handles no incoming values for them.
                                cmdExecutionStatus = await _bleAdapter.StartNotify(characteristic, null);
                                break;

                            case EnumBleOperation.Indicate:
                                cmdExecutionStatus = await _bleAdapter.StartNotify(characteristic, null);
                                break;

                            // An unknown operation leaves cmdExecutionStatus at its previous
                            // value; for the first device that is false, which counts as a
                            // failure.
                            default:
                                break;
                        }
                        anyDeviceFailed |= !cmdExecutionStatus;
                        _logger.Log(LogTag, "Executed Command on HI : " + pairedHi.Id);
                    }
                }
                // Start the Process
                if (null != _currentcommand && TaltalinHiService.AdvancedControlCommand == _currentcommand.CharacteristicUuid)
                {
                    _activeProgramInfoManager.StartActiveProgramInfoTimer();
                }
            }
            catch (BluetoothLeException exception)
            {
                _logger.Log(LogTag, "BluetoothLeException occured in ExecuteCommand()\n" + exception.Message + "\n" + exception.StackTrace);
                _logger.File(LogTag, "BluetoothLeException occured in ExecuteCommand()\n" + exception.Message + "\n" + exception.StackTrace);
                _appCenterTracker.TrackEvents(exception);
                // A BluetoothLeException from a lookup or an operation ends the loop, so later
                // devices are skipped, each callback gets QueueCommandFailed and the method
                // returns false. Other exception types propagate to the caller.
                cmdExecutionStatus = false;
                if (null != _commandProcessorCallbacks)
                {
                    foreach (ICommandProcessorCallback commandProcessor in _commandProcessorCallbacks)
                    {
                        commandProcessor.CommandProcessed(CommandProcessingStatus.QueueCommandFailed, command);
                    }
                }
            }
            return cmdExecutionStatus && !anyDeviceFailed;
        }

        /// <summary>
        /// Checks registration first, so Resolve is called only when a callback exists; the
        /// resolved enumerable is kept after the scope is disposed.
        /// </summary>
        private void ResolveContainerObjects()
        {
            using (ILifetimeScope scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                if (scope.IsRegistered<ICommandProcessorCallback>())
                {
                    _commandProcessorCallbacks = scope.Resolve<IEnumerable<ICommandProcessorCallback>>();
                }
            }
        }

        #endregion Public Methods
    }
}
