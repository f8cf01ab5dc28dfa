using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.Commands;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Logger;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.DataFetchingService
{
    /// <summary>
    /// Fetches the Fb4H data and the configuration file of one hearing aid frame by frame. Each frame
    /// is requested with a command on the advanced control command characteristic (GetFb4HFrame,
    /// GetConfigFileFrame) sent through IBleCommandManager to that aid's side; the aid answers each
    /// request with one notification (frame number, then payload) on TaltalinHiService.Fb4HData or
    /// TaltalinHiService.ConfigurationFile. The joined payload is cut to the file's length and parsed
    /// by IBleAnswerParser.
    /// </summary>
    public class DataFetchingService : IDataFetchingService
    {
        private const string LogTag = "DataFetchingService";
        private const int TimeOut = 120;
        /// <summary>
        /// Seconds to wait for the whole configuration file; pairing itself gives up after 45.
        /// </summary>
        private const int ConfigFileTimeOut = 20;
        /// <summary>
        /// Byte and frame counts belong together: the joined frames are cut to this many bytes once
        /// the last frame arrives.
        /// </summary>
        private const int NumberOfFitbitBytes = 93;
        private const int NumberOfConfigFileBytes = 75;
        private const int NumberOfFitbitFrames = 5;
        private const int NumberOfConfigFileFrames = 4;
        private readonly IBleAdapter _bleAdapter;
        private readonly IBleAnswerParser _bleAnswerParser;
        private readonly ILogger _logger;
        private readonly PairedHis _pairedHis;

        // resolved from the container on first use: the command manager depends on this service
        // through the notification manager.
        private IBleCommandManager _bleCommandManager;
        private readonly Dictionary<string, CancellationTokenSource> _cancellationTokenForHi = new Dictionary<string, CancellationTokenSource>();
        private readonly Dictionary<string, List<byte>> _dataInputBufferForHi = new Dictionary<string, List<byte>>();
        private readonly Dictionary<string, int> _frameToBeConnectedForHi = new Dictionary<string, int>();
        private readonly Dictionary<string, TaskCompletionSource<byte[]>> _taskCompletionSourceForHi = new Dictionary<string, TaskCompletionSource<byte[]>>();
        private readonly Dictionary<string, bool> _alreadyFetchingForHi = new Dictionary<string, bool>();
        private readonly Dictionary<string, IDevice> _deviceIdForDevice = new Dictionary<string, IDevice>();

        private ICharacteristic _configFileChar;
        private EnumFileType _currentFileType;
        /// <summary>
        /// Frame count, valid byte count and file type are shared by all hearing aids, unlike the
        /// per-device dictionaries, so they hold the values of the most recent read.
        /// </summary>
        private int _numberOfFrames;
        private int _numberOfValidBytes;

        public DataFetchingService(IBleAdapter bleAdapter, IBleAnswerParser bleAnswerParser, PairedHis pairedHis, ILogger logger)
        {
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;
            _pairedHis = pairedHis;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when the device is null, a read for it is already running, or the read fails
        /// or times out.
        /// </summary>
        public async Task<List<Fb4HPackage>> ReadFb4HData(IDevice hiDevice)
        {
            /* 1) Send command via adapter asking for the data (fb4h/config-file) via selecting it as subscription mode
             * 2) Wait until response is received (hexadecimal bytes) represented as file contents in the app
             * 3) Parse the hexadecimal bytes and return the results in proper format
             */
            if (hiDevice == null)
            {
                _logger.Log(LogTag, "Device is null in ReadFb4HData");
                return null;
            }

            _logger.Log(LogTag, "ReadFb4HData invoked");
            var hiDeviceId = hiDevice.Id.ToString();

            // controls that there is a second invocation of this method for the same hi (while a fetching process is in progress, return null if so)
            // necessary for navigating back/forth during the same process. should not in principle happen, but who knows
            if (_alreadyFetchingForHi.ContainsKey(hiDeviceId) && _alreadyFetchingForHi[hiDeviceId])
            {
                return null;
            }

            _alreadyFetchingForHi[hiDeviceId] = true;

            try
            {
                var t = new TimeSpan(0, 0, TimeOut);
                _cancellationTokenForHi[hiDeviceId] = new CancellationTokenSource(t);
                CancellationToken ct = _cancellationTokenForHi[hiDeviceId].Token;

                // When the two-minute timeout elapses, the pending read fails with an exception,
                // which the catch in this method turns into null.
                ct.Register(() =>
                {
                    if (!_taskCompletionSourceForHi[hiDeviceId].Task.IsCompleted)
                    {
                        _taskCompletionSourceForHi[hiDeviceId].TrySetException(new Exception("Read fitbit data runs into timeout"));
                    }
                });

                _numberOfFrames = NumberOfFitbitFrames;
                _numberOfValidBytes = NumberOfFitbitBytes;
                _currentFileType = EnumFileType.Fb4H;
                _deviceIdForDevice[hiDeviceId] = hiDevice;
                byte[] data = await ReadDataFromHi(hiDevice);

                _logger.Log(LogTag, "FB4H Data (Hex) : " + BitConverter.ToString(data));

                List<Fb4HPackage> parsedFb4HData = _bleAnswerParser.Parse(Consts.DataFetchingService.FitBit4Hearing, data);
                EnumEarSide side = GetSideForHiDevice(hiDevice);
                foreach (var package in parsedFb4HData)
                {
                    package.Side = side;
                }

                return parsedFb4HData;
            }
            catch (Exception exception)
            {
                _logger.File(LogTag, exception.Message + exception.StackTrace);
                // Only this hearing aid's token source is cancelled, so reads in progress on other
                // devices continue.
                CancelForHi(hiDeviceId);
                return null;
            }
            finally
            {
                _logger.Log(LogTag, "Dispose cancellation token after successful/failed Fitbit data read from HI");
                try
                {
                    // Reset here rather than in the catch so the busy flag is cleared after
                    // success, failure and timeout alike; otherwise later calls for this device
                    // would always return empty.
                    _dataInputBufferForHi[hiDeviceId].Clear();
                    _cancellationTokenForHi[hiDeviceId].Dispose();
                    _alreadyFetchingForHi[hiDeviceId] = false;
                }
                catch (Exception exception)
                {
                    _logger.File(LogTag, exception.Message + exception.StackTrace);
                }
            }
        }

        /// <summary>
        /// Reads the configuration file of one aid (layout: ConfigFileParser). Unlike ReadFb4HData it
        /// throws when the read fails or times out; BlePairingManager.GetConfigFiles leaves that side
        /// out then. The characteristic is subscribed only for this read.
        /// </summary>
        public async Task<ConfigFile> ReadConfigFile(IDevice hiDevice)
        {
            if (hiDevice == null)
            {
                throw new ArgumentNullException(nameof(hiDevice));
            }

            _logger.Log(LogTag, "ReadConfigFile invoked");
            var hiDeviceId = hiDevice.Id.ToString();

            if (_alreadyFetchingForHi.ContainsKey(hiDeviceId) && _alreadyFetchingForHi[hiDeviceId])
            {
                throw new InvalidOperationException("A read is already going on for HI " + hiDeviceId);
            }

            _alreadyFetchingForHi[hiDeviceId] = true;

            try
            {
                _cancellationTokenForHi[hiDeviceId] = new CancellationTokenSource(new TimeSpan(0, 0, ConfigFileTimeOut));
                CancellationToken ct = _cancellationTokenForHi[hiDeviceId].Token;

                // As in ReadFb4HData, the timeout fails the pending read.
                ct.Register(() =>
                {
                    if (!_taskCompletionSourceForHi[hiDeviceId].Task.IsCompleted)
                    {
                        _taskCompletionSourceForHi[hiDeviceId].TrySetException(new TimeoutException("Read config file runs into timeout"));
                    }
                });

                IService service = await _bleAdapter.GetService(hiDevice, Services.TaltalinHi);
                _configFileChar = await _bleAdapter.GetCharacteristic(service, TaltalinHiService.ConfigurationFile);
                if (_configFileChar == null)
                {
                    throw new InvalidOperationException("Configuration file characteristic not found in HI " + hiDeviceId);
                }
                await _bleAdapter.StartNotify(_configFileChar, DataReceived);

                _numberOfFrames = NumberOfConfigFileFrames;
                _numberOfValidBytes = NumberOfConfigFileBytes;
                _currentFileType = EnumFileType.ConfigFile;
                _deviceIdForDevice[hiDeviceId] = hiDevice;
                byte[] data = await ReadDataFromHi(hiDevice);

                _logger.Log(LogTag, "Config File Data (Hex) : " + BitConverter.ToString(data));

                ConfigFile configFile = _bleAnswerParser.Parse(TaltalinHiService.ConfigurationFile, data);
                return configFile;
            }
            finally
            {
                try
                {
                    if (_configFileChar != null)
                    {
                        _bleAdapter.StopNotify(_configFileChar);
                        _configFileChar = null;
                    }
                    if (_dataInputBufferForHi.ContainsKey(hiDeviceId))
                    {
                        _dataInputBufferForHi[hiDeviceId].Clear();
                    }
                    _cancellationTokenForHi[hiDeviceId].Dispose();
                }
                catch (Exception exception)
                {
                    _logger.File(LogTag, exception.Message + exception.StackTrace);
                }
                _alreadyFetchingForHi[hiDeviceId] = false;
            }
        }

        public async Task<bool> RegisterFb4HNotification(IDevice hiDevice)
        {
            try
            {
                if (hiDevice != null)
                {
                    IService service = await _bleAdapter.GetService(hiDevice, Services.TaltalinHi);
                    ICharacteristic characteristic =
                        await _bleAdapter.GetCharacteristic(
                            service, TaltalinHiService.Fb4HData);
                    _logger.Log(LogTag, "Register for notification of fb4h char  :" + characteristic.Id + " in HI : " +
                                hiDevice.Id);
                    // DataReceived is the handler for all frames; without this registration no
                    // frame arrives and ReadFb4HData only ends by timeout.
                    bool registerInvocation = await _bleAdapter.StartNotify(characteristic,
                        DataReceived);
                    if (registerInvocation)
                    {
                        _logger.Log(LogTag, "Fb4h notification registration is successfull");
                    }
                    else
                    {
                        _logger.Log(LogTag, "Fb4h notification registration FAILED");
                    }
                    return registerInvocation;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task UnregisterFb4HNotification(IDevice hiDevice)
        {
            try
            {
                if (hiDevice != null)
                {
                    IService service = await _bleAdapter.GetService(hiDevice, Services.TaltalinHi);
                    ICharacteristic characteristic =
                        await _bleAdapter.GetCharacteristic(
                            service, TaltalinHiService.Fb4HData);
                    _logger.Log(LogTag, "Unsubscribe FB4H notification in HI : " + hiDevice.Id);
                    // StopNotify is not awaited, so this method can return before unsubscribing
                    // has finished.
                    _bleAdapter.StopNotify(characteristic);
                }
            }
            catch (Exception exception)
            {
                _logger.File(LogTag, exception.Message + exception.StackTrace);
            }
        }

        // read data from hi and formats it into list of byte arrays for either fb4h or config data
        private async Task<byte[]> ReadDataFromHi(IDevice hiDevice = null)
        {
            _logger.Log(LogTag, "ReadDataFromHi invoked");
            // The device must not be null despite the default value, because its Id is used as the
            // key.
            _taskCompletionSourceForHi[hiDevice.Id.ToString()] = new TaskCompletionSource<byte[]>();
            _dataInputBufferForHi[hiDevice.Id.ToString()] = new List<byte>();
            _frameToBeConnectedForHi[hiDevice.Id.ToString()] = 0;

            // Only frame 0 is requested here; every later frame is requested from DataReceived
            // after the previous one arrives.
            GetFrame(_currentFileType, _frameToBeConnectedForHi[hiDevice.Id.ToString()], hiDevice);
            return await _taskCompletionSourceForHi[hiDevice.Id.ToString()].Task;
        }

        private void GetFrame(EnumFileType protocol, int frame, IDevice hiDevice = null)
        {
            _logger.Log(LogTag, "GetFrame : Requested Frame number : " + frame);
            ResolveContainerObjects();

            switch (protocol)
            {
                case EnumFileType.ConfigFile:
                    // The frame index is sent as a single byte, so frame numbers above 255 would
                    // wrap. Only the aid being read is asked.
                    _bleCommandManager.ExecuteCommand(new Command(EnumCommand.ConfigFile, (byte) frame, GetSideForHiDevice(hiDevice)));
                    break;
                case EnumFileType.Fb4H:
                    var command = new Command(EnumCommand.Fb4H, (byte) frame)
                    {
                        HiSide = GetSideForHiDevice(hiDevice)
                    };
                    _bleCommandManager.ExecuteCommand(command);

                    break;
                default:
                    throw new Exception("GetFrame() failed " + protocol);
            }
        }

        private void DataReceived(string uuid, string hiId, byte[] data)
        {
            try
            {
                // Notifications from a hearing aid with no read ever started are ignored.
                if (!_taskCompletionSourceForHi.ContainsKey(hiId))
                {
                    return;
                }

                _logger.Log(LogTag, "DataReceived from HI : " + hiId + " from characteristic : " + uuid);
                _logger.Log(LogTag, "ReceivedFrame : Received number of bytes : " + data.Length);
                var bytesAsStringBuilder = new StringBuilder();
                bytesAsStringBuilder.Append("\n\nHex fromat:\n\n");
                foreach (var b in data)
                {
                    bytesAsStringBuilder.AppendFormat("{0:x2} ", b);
                }
                _logger.Log(LogTag, "ReceivedFrame : bytes : " + bytesAsStringBuilder);

                // The first byte of every notification is the frame index; the rest is payload. An
                // empty notification throws here and faults the pending read through the catch
                // below.
                byte framenumber = data[0];
                var filteredData = data.Skip(1).ToArray(); // split packet into opcode and coredata

                _logger.Log(LogTag, "ReceivedFrame : Received Frame number : " + framenumber);

                // Frames that arrive out of order or repeat are dropped silently; the next frame
                // is only requested after the expected one arrives, so a lost frame stalls the
                // read until the two-minute timeout fires.
                if (_frameToBeConnectedForHi[hiId] == framenumber)
                {
                    _dataInputBufferForHi[hiId].AddRange(filteredData);
                    _frameToBeConnectedForHi[hiId]++;

                    // Frames are numbered from 0, so the read completes once the counter reaches
                    // the frame count, e.g. after frames 0 to 4 for Fb4H.
                    if (_numberOfFrames == _frameToBeConnectedForHi[hiId])
                    {
                        // Unsubscribe from notification
                        if (_configFileChar != null)
                        {
                            _bleAdapter.StopNotify(_configFileChar);
                            _configFileChar = null;
                        }

                        // Only the first _numberOfValidBytes bytes are kept; any padding in the
                        // last frame is discarded, e.g. 93 of the Fb4H payload.
                        _taskCompletionSourceForHi[hiId].TrySetResult(
                            _dataInputBufferForHi[hiId].Take(_numberOfValidBytes).ToArray());
                    }
                    else
                    {
                        // The device stored in ReadFb4HData is needed again here so the next frame
                        // request carries the right hearing aid side.
                        var hi = _deviceIdForDevice[hiId];
                        GetFrame(_currentFileType, _frameToBeConnectedForHi[hiId], hi);
                    }
                }
            }
            catch (Exception exception)
            {
                CancelForHi(hiId);
                // The completion source is indexed by hiId, which was already checked at the top
                // of the method.
                if (_taskCompletionSourceForHi[hiId] != null)
                {
                    _taskCompletionSourceForHi[hiId].TrySetException(new Exception("Exception occured in DataReceived", exception));
                }
            }
        }

        private void CancelForHi(string hiId)
        {
            try
            {
                CancellationTokenSource cancellationTokenSource;
                if (_cancellationTokenForHi.TryGetValue(hiId, out cancellationTokenSource) && cancellationTokenSource != null)
                {
                    cancellationTokenSource.Cancel();
                }
            }
            catch (Exception exception)
            {
                _logger.File(LogTag, exception.Message + exception.StackTrace);
            }
        }

        private void Dispose()
        {
            try
            {
                foreach (var cancellationTokenSource in _cancellationTokenForHi.Values)
                {
                    if (cancellationTokenSource != null)
                    {
                        cancellationTokenSource.Cancel();
                    }
                }
                if (_configFileChar != null)
                {
                    _bleAdapter.StopNotify(_configFileChar);
                }
                _configFileChar = null;
            }
            catch (Exception exception)
            {
                _logger.File(LogTag, exception.Message + exception.StackTrace);
            }
        }

        /// <summary>
        /// Resolved once; see the field.
        /// </summary>
        private void ResolveContainerObjects()
        {
            if (_bleCommandManager == null)
            {
                using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
                {
                    _bleCommandManager = scope.Resolve<IBleCommandManager>();
                }
            }
        }

        /// <summary>
        /// The side the device is paired on; None for a device that is neither the left nor the
        /// right paired aid.
        /// </summary>
        private EnumEarSide GetSideForHiDevice(IDevice hiDevice)
        {
            if (_pairedHis.LeftHi != null && hiDevice != null && _pairedHis.LeftHi.Id == hiDevice.Id)
            {
                return EnumEarSide.Left;
            }
            if (_pairedHis.RightHi != null && hiDevice != null && _pairedHis.RightHi.Id == hiDevice.Id)
            {
                return EnumEarSide.Right;
            }
            return EnumEarSide.None;
        }
    }
}
