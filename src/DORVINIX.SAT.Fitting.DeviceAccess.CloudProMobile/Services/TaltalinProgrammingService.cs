/*
 * Runs a programming session with a hearing aid over BLE. InitProgrammingService finds the bonding
 * and programming services, subscribes to the control and data response characteristics, asks for
 * a larger MTU and switches the device into programming mode. After that, IicSendFrame splits each
 * request into chunks, writes them, and waits for the data notifications to fill the expected
 * answer. Control commands are matched to their notification replies through a shared
 * TaskCompletionSource and the last command sent. Subclasses supply the characteristics and the
 * recommended connection settings. StopProgrammingMode and ShutdownAndCleanup end the session
 * without closing the BLE connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Contracts;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Models;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options;
using DORVINIX.SAT.FittingApps.FitAppBaseContracts;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services
{
    /// <summary>
    /// Service providing IIC method for communicating with hearing aids via BLE.
    /// </summary>
    public abstract class TaltalinProgrammingService : ITaltalinProgrammingService
    {
        /// <summary>
        /// Static, unlike the two GUIDs below, which each instance holds as its own readonly field.
        /// </summary>
        public static readonly Guid TaltalinProgrammingServiceGuid = Guid.Parse("C8F7A831-21B2-45B8-87F8-BD49A13EFF49");
        public readonly Guid TaltalinBondingServiceGuid = Guid.Parse("0a23ae62-c4c2-43d1-87b1-e8c83839a063");
        public readonly Guid DeviceTypeInputCharacteristics = Guid.Parse("62dcc92f-59c2-4228-9a11-c85f18773530");

        protected readonly ILogger Logger;
        private readonly IBluetoothLE _bluetoothLe;
        private readonly CloudProgrammerOptions _options;

        /// <summary>
        /// Upper bound for the size of each data chunk. The DefaultBlePackageSize setter only lets
        /// this value shrink, and this class never raises it.
        /// </summary>
        protected int BlePackageSize;

        /// <summary>
        /// 2 seconds timeout. Some IIC requests might take some time because of NOAH and fittingserver handling.
        /// </summary>
        private const int IicSendFrameTimeout = 2000;

        /// <summary>
        /// Defined for BluetoothGatt transactions. (Mtu size - 3 bytes = maximum of characteristic data array length)
        /// </summary>
        private const int BleHeaderSize = 3; 

        //BT Devices
        private IDevice _hearingAid;
        protected IService ProgrammingSvc;
        private IService _bondingSvc;

        //BT Characteristic
        protected ICharacteristic DataResponse;
        protected ICharacteristic DataTransmit;
        protected ICharacteristic ControlTransmit;
        protected ICharacteristic ControlResponse;
        private ICharacteristic _deviceTypeInputCharacteristics;

        /// <summary>
        /// Collects data notification bytes for the current IicSendFrame call. It is cleared before
        /// each request is written.
        /// </summary>
        private readonly List<byte> _dataTxInputBuffer = new List<byte>();
        /// <summary>
        /// Replaced at the start of each IicSendFrame call. It is completed either by
        /// DataResponseOnValueUpdated once enough bytes have arrived, or with a timeout exception.
        /// </summary>
        private TaskCompletionSource<byte[]> _tsReadData;
        /// <summary>
        /// Created here so the field is never null before the first control command. The timeout
        /// callback and the notification handler both complete whichever instance the field holds
        /// at that moment.
        /// </summary>
        private TaskCompletionSource<byte[]> _tsControlResponse = new TaskCompletionSource<byte[]>();

        /// <summary>
        /// Compared with the upper seven bits of a control reply's status byte, so that a late
        /// reply to an earlier command is not taken as success.
        /// </summary>
        private ControlCommand _lastSentCommand;
        protected abstract Task<bool> SendRecommendedConnectionPerformanceSettings();
        protected abstract Task InitCharacteristics();

        /// <summary>
        /// Written only by ControlResponseOnValueUpdated and reset at the start of each
        /// SendControlCommand call. It becomes the command's return value.
        /// </summary>
        private bool _controlResponseSuccess;
        /// <summary>
        /// Set once the start sequence succeeds. It lets later InitProgrammingService calls skip
        /// that sequence, and SanityCheck depends on it.
        /// </summary>
        private bool _isInProgrammingMode;
        /// <summary>
        /// Lowering the size is allowed. Any value above BlePackageSize throws, so the chunk size
        /// can never exceed the limit set for the device.
        /// </summary>
        private int DefaultBlePackageSize
        {
            get => BlePackageSize;
            set
            {
                if (value > BlePackageSize)
                {
                    throw new ArgumentOutOfRangeException($"{nameof(DefaultBlePackageSize)} can not greater than {BlePackageSize} for D10.1");
                }
                BlePackageSize = value;
            }
        }
        
        /// <summary>
        /// Set from the answer buffer length before each frame. Received data counts as complete
        /// once the buffer holds at least this many bytes.
        /// </summary>
        public int ExpectedAnswerLength { get; set; }
        private int _sendControlCommandTimeout = 1000;
        /// <summary>
        /// Every code is even. The reply's low status bit is free to carry the failure flag, and
        /// status &amp; 0xFE gives back the command code.
        /// </summary>
        protected enum ControlCommand
        {
            StartProgramming = 0x00,
            StopProgramming = 0x02,
            StartHighPerformanceMode = 0x04,
            StopHighPerformanceMode = 0x06,
            ConnectionParameterUpdate = 0x08,
            ConnectionPriority = 0x0A
        }

        public TaltalinProgrammingService(ILogger logger, IBluetoothLE bluetoothLe, CloudProgrammerOptions options)
        {
            Logger = logger;
            _bluetoothLe = bluetoothLe;
            _options = options;
        }

        /// <summary>
        /// Fails fast on a device that is not connected. Any exception after that is logged and
        /// turned into false. Must succeed before IicSendFrame or StopProgrammingMode, because both
        /// run SanityCheck, which requires programming mode.
        /// </summary>
        public async Task<bool> InitProgrammingService(IDevice device)
        {
            if (device.State != DeviceState.Connected)
            {
                throw new InvalidOperationException("Cannot init Programming device with disconnected device");
            }
            _hearingAid = device;
            try
            {
                await SubscribeToServicesAndCharacteristicsAsync();
                await AskForHigherMtu();

                if (!await PrepareProgrammingIfNeededAsync())
                {
                    Logger.Log(new LogMessage("PrepareProgrammingIfNeededAsync returns 'false'", LogMessageType.Error));
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.LogLocalAndAnalytics(new LogMessage("InitProgrammingService throws exception", e.Message, LogMessageType.Error), new Dictionary<string, string>
                {
                    {"Handled Exception type",e.GetType().ToString() },
                }, nameof(InitProgrammingService));
                return false;
            }
            return true;
        }

        private async Task AskForHigherMtu()
        {
            // The MTU the device agrees to, minus the 3-byte GATT header, is only logged here.
            // Chunk sizing comes from BlePackageSize instead.
            var requestedMtu = await _hearingAid.RequestMtuAsync(158);
            Logger.Log(new LogMessage($"Requested MTU is {requestedMtu - BleHeaderSize}", LogMessageType.Debug));
        }

        /// <summary>
        /// The answer array fixes the expected length and receives the reply. For example, a
        /// 10-byte answer that gets 12 bytes of notifications keeps only the first 10.
        /// </summary>
        public async Task IicSendFrame(byte[] request, byte[] answer)
        {
            try
            {
                SanityCheck();
                ExpectedAnswerLength = answer.Length;
                _dataTxInputBuffer.Clear();
                _tsReadData = new TaskCompletionSource<byte[]>();
                await WriteWholeFrameFromCxxToHearingAid(request);

                // An empty answer array means the request is write-only, so no wait or timeout is
                // set up.
                if (ExpectedAnswerLength == 0)
                {
                    Logger.Log(new LogMessage("IICSendFrame: no answer expected", LogMessageType.Debug));
                    return;
                }

                using (var cancelToken = new CancellationTokenSource(TimeSpan.FromMilliseconds(IicSendFrameTimeout)))
                {
                    // After 2 seconds, fails the pending wait with a CloudProException unless data
                    // already completed it. The await below then throws into the catch.
                    cancelToken.Token.Register(() =>
                    {
                        if (_tsReadData.Task.IsCompleted)
                        {
                            return;
                        }
                        _tsReadData.TrySetException(new CloudProException(CloudProErrorCode.Internal, "Timeout for IICSendFrame"));
                        Logger.Log(new LogMessage("Timeout exceeded for IICSendFrame", $"for HI {_hearingAid.Id}", LogMessageType.Error));
                    });
                    await _tsReadData.Task;
                }
                // The task has already finished when this line runs, so Result does not block. A
                // faulted task would have thrown at the await.
                var response = _tsReadData.Task.Result;
                Array.Copy(response, answer, Math.Min(response.Length, ExpectedAnswerLength));
                Logger.Log(new LogMessage($"IICSendFrame answer length is {answer.Length}", $"Data: {BitConverter.ToString(answer)}", LogMessageType.Debug));
            }
            catch (Exception e)
            {
                Logger.Log(new LogMessage($"Error in IICSendFrame for HI {_hearingAid.Id}", e.Message, LogMessageType.Error));
                // CloudProExceptions, such as the SanityCheck errors and the timeout, pass through
                // unchanged. Other exceptions are wrapped as HiCommunication errors.
                if (e is CloudProException)
                {
                    throw;
                }
                throw new CloudProException(CloudProErrorCode.HiCommunication, e.Message, e);
            }
        }
        
        /// <summary>
        /// The frame is the command byte followed by any parameter bytes. It waits up to 1 second
        /// for a reply. On timeout, the result is an empty array and the method returns false,
        /// because _controlResponseSuccess stays false.
        /// </summary>
        protected async Task<bool> SendControlCommand(ControlCommand command, byte[] parameter = null)
        {
            _controlResponseSuccess = false;
            using (var cancelToken = new CancellationTokenSource(_sendControlCommandTimeout))
            {
                cancelToken.Token.Register(() =>
                {
                    // Substring(24, 12) takes the last 12-character group of the GUID's standard
                    // 36-character form.
                    Logger.Log(new LogMessage($"Timeout: Send control command {command} [{_hearingAid.Id.ToString().Substring(24, 12)}]", LogMessageType.Error));
                    _tsControlResponse.TrySetResult(new byte[0]);
                });
                // Made after the callback is registered. The callback reads the field when it
                // fires, so it still completes this new instance.
                _tsControlResponse = new TaskCompletionSource<byte[]>();
                var controlCommandFrame = new List<byte>(new byte[] { (byte)command });
                if (parameter != null)
                {
                    controlCommandFrame.AddRange(parameter);
                }
                // Must be set before the write so the reply handler can check the echoed command
                // code.
                _lastSentCommand = command;

                Logger.Log(new LogMessage($"{command} [{_hearingAid.Id.ToString().Substring(24, 12)}]", LogMessageType.Information));
                await ControlTransmit.WriteAsync(controlCommandFrame.ToArray());
                await _tsControlResponse.Task;
            }

            return _controlResponseSuccess;
        }

        /// <summary>
        /// Sends the four settings as single-byte parameters of a ConnectionParameterUpdate
        /// command, in the order min interval, max interval, slave latency, supervision timeout.
        /// </summary>
        protected async Task<bool> SendConnectionPerformanceSetting(byte minConnInterval, byte maxConnInterval, byte slaveLatency, byte supervisionTimeout)
        {
            var success = await SendControlCommand(ControlCommand.ConnectionParameterUpdate,
                                                   new byte[] { minConnInterval, maxConnInterval, slaveLatency, supervisionTimeout });
            if (!success)
            {
                Logger.Log(new LogMessage($"Could not apply connection parameter settings Min:{minConnInterval}, Max:{maxConnInterval}, Slave:{slaveLatency}, Supervison:{supervisionTimeout}", LogMessageType.Error));
                return false;
            }
            return true;
        }

        /// <summary>
        /// If StartProgramming fails, an all-zero parameter update probes whether the device still
        /// answers. If it does, the recommended settings are sent and programming mode is marked
        /// active. If not, StopProgramming is sent and false is returned. If StartProgramming
        /// succeeds, high performance mode and the settings decide the result.
        /// </summary>
        private async Task<bool> PrepareProgrammingIfNeededAsync()
        {
            if (_isInProgrammingMode)
            {
                return true;
            }

            var startProgrammingResult = await StartProgrammingMode(_options.ProgrammerId);
            if (!startProgrammingResult)
            {
                //Try to update connection parameter with empty values. -> to see if hi/os actually allows communication
                var anyUpdateSettingsResult = await SendConnectionPerformanceSetting(0, 0, 0, 0);

                //when there was a response en so the writing worked we will update the settings
                if (anyUpdateSettingsResult)
                {
                    var updateParameter = await SendRecommendedConnectionPerformanceSettings();
                    if (!updateParameter)
                    {
                        return false;
                    }
                }
                else
                {
                    await SendControlCommand(ControlCommand.StopProgramming);
                    return false;
                }

                _isInProgrammingMode = true;
                return true;
            }


            Logger.Log(new LogMessage($"Start programming was: {true}", LogMessageType.Debug));

            Logger.Log(new LogMessage("Attempting to set connection parameter...", LogMessageType.Debug));
            // Waits 100 ms after StartProgramming before the first performance command.
            await Task.Delay(100);
            var updatePerformanceSettings = await UpdateConnectionPerformanceSettings();
            _isInProgrammingMode = updatePerformanceSettings;
            Logger.Log(new LogMessage($"Update performance settings was {updatePerformanceSettings}", LogMessageType.Debug));
            
            return updatePerformanceSettings;
        }

        /// <summary>
        /// The programmer ID bytes become the StartProgramming parameter and are logged as
        /// hyphenated hex.
        /// </summary>
        private async Task<bool> StartProgrammingMode(byte[] programmerId)
        {
            var programmerIdStringValue = BitConverter.ToString(programmerId);
            Logger.LogLocalAndAnalytics(new LogMessage($"Starting programming mode with id: {programmerIdStringValue}", LogMessageType.Information), new Dictionary<string, string>
            {
                {"ProgrammerId", programmerIdStringValue }
            }, nameof(StartProgrammingMode));
            return await SendControlCommand(ControlCommand.StartProgramming, programmerId);
        }

        private async Task<bool> StartHighPerformanceMode()
        {
            // switching device type to Maximum Performance (=6)
            await _deviceTypeInputCharacteristics.WriteAsync(new byte[] { 0x06 });

            // A 100 ms pause between the characteristic write and the control command.
            await Task.Delay(100);

            var result = await SendControlCommand(ControlCommand.StartHighPerformanceMode);
            return result;
        }

        /// <summary>
        /// High performance mode must succeed first, or the method returns false without sending
        /// the settings.
        /// </summary>
        private async Task<bool> UpdateConnectionPerformanceSettings()
        {
            var highPerformanceMode = await StartHighPerformanceMode();
            if (!highPerformanceMode)
            {
                Logger.LogLocalAndAnalytics(new LogMessage("Could not start High Performance Mode", LogMessageType.Error), null, nameof(UpdateConnectionPerformanceSettings));
                return false;
            }

            var successfulRecommendedConnectionPerformanceSettings = await SendRecommendedConnectionPerformanceSettings();
            if (!successfulRecommendedConnectionPerformanceSettings)
            {
                // When the first item of the reported system tuple is 0, waits 250 ms and returns
                // the device's own connection-interval update result as a fallback. Otherwise it
                // returns false.
                var os = Mvx.Resolve<IGetOperatingSystemVersion>().GetSytemAndVersion().Item1;
                if (os == 0)
                {
                    await Task.Delay(250);
                    Logger.Log(new LogMessage("Could not update parameters. BUT we use Android mechanism as fallback", LogMessageType.Debug));
                    return _hearingAid.UpdateConnectionInterval(ConnectionInterval.High);
                }
                return false;
            }

            // Reads the first payload byte of the latest control reply, subtracts the header size,
            // and keeps the smaller of that and the current size. For example, a byte of 100 with
            // a current size of 155 gives 97.
            DefaultBlePackageSize = Math.Min(DefaultBlePackageSize, _tsControlResponse.Task.Result.FirstOrDefault() - BleHeaderSize);
            Logger.Log(new LogMessage($"Successfull updated connection parameter. Used package size: '{DefaultBlePackageSize}", LogMessageType.Debug));
            
            return true;
        }

        private async Task WriteWholeFrameFromCxxToHearingAid(byte[] request)
        {
            Logger.Log(new LogMessage("Start WriteWholeFrameFromCxxToHearingAid", LogMessageType.Debug));

            // Chunks are taken in order at offsets of indexer times the chunk size. For example,
            // 320 bytes with a size of 150 are written as chunks of 150, 150 and 20. At indexer 3
            // the offset is 450, which is greater than 320, so the loop stops.
            int indexer = 0;
            while (indexer * DefaultBlePackageSize <= request.Length)
            {
                await WriteMtuSizedPackageToHearingAid(request.Skip(indexer * DefaultBlePackageSize).Take(DefaultBlePackageSize).ToArray());
                indexer++;
            }
            Logger.Log(new LogMessage("Stop WriteWholeFrameFromCxxToHearingAid", LogMessageType.Debug));
        }

        private async Task WriteMtuSizedPackageToHearingAid(byte[] request)
        {
            // Guards the rule that no single characteristic write exceeds the current chunk size.
            if (request.Length > DefaultBlePackageSize)
            {
                throw new Exception("Can not write package larger than defined package size");
            }
            Logger.Log(new LogMessage($"Sent data to HI- Length: {request.Length} - Data: {BitConverter.ToString(request)}", LogMessageType.Debug));
            try
            {
                await DataTransmit.WriteAsync(request);
            }
            catch (Exception e)
            {
                Logger.LogLocalAndAnalytics(new LogMessage("Error while WriteMtuSizedPackageToHearingAid", e.Message, LogMessageType.Error), new Dictionary<string, string>
                {
                    {"Handled Exception type",e.GetType().ToString() }
                }, nameof(WriteMtuSizedPackageToHearingAid));
                // Rethrown after logging, so IicSendFrame wraps it as a communication error.
                throw;
            }
        }

        /// <summary>
        /// Ending programming session. Do not close the connection in here!
        /// </summary>
        public async Task StopProgrammingMode()
        {
            // SanityCheck can throw before the command is sent, for example when programming mode
            // was never entered. A failed command is only logged and does not throw.
            Logger.Log(new LogMessage("Received 'StopProgramming' command.", "After Sanity check command will be executed", LogMessageType.Information));
            SanityCheck();
            var success = await SendControlCommand(ControlCommand.StopProgramming);
            if (!success)
            {
                Logger.LogLocalAndAnalytics(new LogMessage("Could not send 'StopProgramming' command", LogMessageType.Error), null, nameof(StopProgrammingMode));
            }
        }

        /// <summary>
        /// This methode will NOT disconnect the BLE connection. It will only unregister events used for IICSendFrame and prepare for starting a new programming session.
        /// </summary>
        public async Task ShutdownAndCleanup()
        {
            try
            {
                _dataTxInputBuffer?.Clear();
                // Resetting the flag makes the next InitProgrammingService run the full start
                // sequence again. The cached services and characteristics stay in place.
                _isInProgrammingMode = false;
                if (ControlResponse != null)
                {
                    ControlResponse.ValueUpdated -= ControlResponseOnValueUpdated;
                }
                if (DataResponse != null)
                {
                    DataResponse.ValueUpdated -= DataResponseOnValueUpdated;
                }
            }
            catch (Exception)
            {
                // ignored
            }

            Logger.Log(new LogMessage("TaltalinProgrammingServices terminated.", LogMessageType.Information));
            
        }
        

        /// <summary>
        /// Checks run in order: adapter available and on, then device connected, then programming
        /// mode. Each throws a CloudProException with its own error code.
        /// </summary>
        private void SanityCheck()
        {
            if (!_bluetoothLe.IsAvailable
            || !_bluetoothLe.IsOn)
            {
                throw new CloudProException(CloudProErrorCode.BluetoothUnavailable, "Ble Adapter is OFF");
            }
            if (_hearingAid.State != DeviceState.Connected)
            {
                throw new CloudProException(CloudProErrorCode.HiNotConnected, "Device disconnected");
            }
            if (!_isInProgrammingMode)
            {
                throw new CloudProException(CloudProErrorCode.Internal, "We are not in programming mode.");
            }
        }

        private async Task SubscribeToServicesAndCharacteristicsAsync()
        {
            // The null-coalescing lookups reuse services and characteristics found during earlier
            // calls. InitCharacteristics must set ControlResponse and DataResponse, because they
            // are used right below.
            _bondingSvc = _bondingSvc ?? await _hearingAid.GetServiceAsync(TaltalinBondingServiceGuid);
            _deviceTypeInputCharacteristics = _deviceTypeInputCharacteristics ?? await _bondingSvc.GetCharacteristicAsync(DeviceTypeInputCharacteristics);
            ProgrammingSvc = ProgrammingSvc ?? await _hearingAid.GetServiceAsync(TaltalinProgrammingServiceGuid);
            await InitCharacteristics();

            // Removing the handler before adding it keeps repeated initialisation from attaching
            // the same handler twice.
            ControlResponse.ValueUpdated -= ControlResponseOnValueUpdated;
            ControlResponse.ValueUpdated += ControlResponseOnValueUpdated;
            await ControlResponse.StartUpdatesAsync();

            DataResponse.ValueUpdated -= DataResponseOnValueUpdated;
            DataResponse.ValueUpdated += DataResponseOnValueUpdated;
            await DataResponse.StartUpdatesAsync();
            Logger.Log(new LogMessage($"Services subscribed. [{_hearingAid.Id.ToString().Substring(24, 12)}]", LogMessageType.Information));
        }

        /// <summary>
        /// An empty or null reply completes the wait as a failure. Otherwise the first byte is the
        /// status and the remaining bytes become the command's result payload.
        /// </summary>
        private void ControlResponseOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            if (ControlResponse.Value == null || ControlResponse.Value.Length == 0)
            {
                _controlResponseSuccess = false;
                _tsControlResponse.TrySetResult(new byte[0]);
                return;
            }
            var status = ControlResponse.Value.First();

            // though the Hi accepts this start programming command it answers with a non success
            // when switching it into high performance mode
            bool success = (status & 0x01) == 0x00;
            // For example, status 0x05 after StartHighPerformanceMode (0x04) has the failure bit
            // set. If the second byte is 0x02, it still counts as success, and 0x05 & 0xFE equals
            // 0x04, so the command matches.
            if (!success && _lastSentCommand == ControlCommand.StartHighPerformanceMode && ControlResponse.Value.Length > 1)
            {
                if (ControlResponse.Value[1] == 0x02)
                {
                    success = true;
                    Logger.Log(new LogMessage("StartHighPerformanceMode: already in High Performance Mode.", LogMessageType.Information));
                }
            }

            // Do this check because IIC response to prev command can be also caught
            bool commandResponseIsLastSend = (status & 0xFE) == (byte)_lastSentCommand;
            // Both the status bit and the echoed command code must agree for the command to count
            // as successful.
            _controlResponseSuccess = success && commandResponseIsLastSend;
            byte[] messageString = ControlResponse.Value.Skip(1).ToArray();
            var firstByte = messageString.FirstOrDefault();
            Logger.Log(new LogMessage($"Control Response returns {_controlResponseSuccess}", $"Code: {firstByte} Command: {_lastSentCommand}", LogMessageType.Debug));
            _tsControlResponse.TrySetResult(messageString);
        }

        private void DataResponseOnValueUpdated(object sender, CharacteristicUpdatedEventArgs characteristicUpdatedEventArgs)
        {
            Logger.Log(new LogMessage($"HI data received  - Length: {DataResponse.Value.Length}", $"for HI {_hearingAid.Id}", LogMessageType.Debug));
            if (DataResponse.Value != null)
            {
                // Notifications are appended in arrival order, so a multi-packet answer is put
                // back together in sequence.
                _dataTxInputBuffer.AddRange(DataResponse.Value);
            }
            // Bytes beyond the expected length are kept in the completed array. IicSendFrame
            // copies only the expected number of them.
            if (_dataTxInputBuffer.Count >= ExpectedAnswerLength)
            {
                Logger.Log(new LogMessage("HI data fully received", $"for HI {_hearingAid.Id}", LogMessageType.Debug));
                _tsReadData?.TrySetResult(_dataTxInputBuffer.ToArray());
            }
        }
    }
}
