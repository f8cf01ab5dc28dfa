using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Plugin.BLE.Abstractions.Contracts;
using TeleCare.Hi.Ble.Models;
using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Services;

namespace TeleCare.Hi.Ble.Services
{
    public class DataFetchingService : IDataFetchingService
    {
        private const string LogTag = "DataFetchingService";
        private const int TimeOut = 120;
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

        // retrieved via DI
        private readonly ICommandProcessor _commandProcessor;
        private readonly Dictionary<string, CancellationTokenSource> _cancellationTokenForHi = new Dictionary<string, CancellationTokenSource>();
        private readonly Dictionary<string, List<byte>> _dataInputBufferForHi = new Dictionary<string, List<byte>>();
        private readonly Dictionary<string, int> _frameToBeConnectedForHi = new Dictionary<string, int>();
        private readonly Dictionary<string, TaskCompletionSource<byte[]>> _taskCompletionSourceForHi = new Dictionary<string, TaskCompletionSource<byte[]>>();
        private readonly Dictionary<string, bool> _alreadyFetchingForHi = new Dictionary<string, bool>();
        private readonly Dictionary<string, IDevice> _deviceIdForDevice = new Dictionary<string, IDevice>();
        private readonly ILocator _locator;

        private ICharacteristic _configFileChar;
        private EnumFileType _currentFileType;
        /// <summary>
        /// Frame count, valid byte count and file type are shared by all hearing aids, unlike the
        /// per-device dictionaries, so they hold the values of the most recent read.
        /// </summary>
        private int _numberOfFrames;
        private int _numberOfValidBytes;

        public DataFetchingService(IBleAdapter bleAdapter, IBleAnswerParser bleAnswerParser, ILocator locator)
        {
            _locator = locator;
            _bleAdapter = bleAdapter;
            _bleAnswerParser = bleAnswerParser;

            _commandProcessor = _locator.Resolve<ICommandProcessor>();
        }

        public async Task<Maybe<List<Fb4HPackage>>> ReadFb4HData(IDevice hiDevice)
        {
            /* 1) Send command via adapter asking for the data (fb4h/config-file) via selecting it as subscription mode
             * 2) Wait until response is received (hexadecimal bytes) represented as file contents in the app
             * 3) Parse the hexadecimal bytes and return the results in proper format
             */
            if (hiDevice == null)
            {
                Log.Error("Device is null in ReadFb4HData");
                return new MaybeBuilder<List<Fb4HPackage>>().Build();
            }

            Log.Message("ReadFb4HData invoked");
            var hiDeviceId = hiDevice.Id.ToString();

            // controls that there is a second invocation of this method for the same hi (while a fetching process is in progress, return an empty Maybe if so)
            // necessary for navigating back/forth during the same process. should not in principle happen, but who knows
            if (_alreadyFetchingForHi.ContainsKey(hiDeviceId) && _alreadyFetchingForHi[hiDeviceId])
            {
                return new MaybeBuilder<List<Fb4HPackage>>().Build();
            }

            _alreadyFetchingForHi[hiDeviceId] = true;

            try
            {
                var t = new TimeSpan(0, 0, TimeOut);
                _cancellationTokenForHi[hiDeviceId] = new CancellationTokenSource(t);
                CancellationToken ct = _cancellationTokenForHi[hiDeviceId].Token;

                // When the two-minute timeout elapses, the pending read fails with an exception,
                // which the catch in this method turns into an empty Maybe.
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

                Log.Message("FB4H Data (Hex) : " + BitConverter.ToString(data));

                List<Fb4HPackage> parsedFb4HData = _bleAnswerParser.Parse("FIT-BIT-FOR-HEARING", data);

                return
                    new MaybeBuilder<List<Fb4HPackage>>().WithIsValid(true).WithWrappedObject(parsedFb4HData).Build();
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
                // Dispose cancels the token sources of every hearing aid, so a failure here also
                // ends reads in progress on other devices.
                Dispose();
                return new MaybeBuilder<List<Fb4HPackage>>().Build();
            }
            finally
            {
                Log.Message("Dispose cancellation token after successful/failed Fitbit data read from HI");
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
                    Log.Exception(exception);
                }
            }
        }

        public async Task<bool> RegisterFb4HNotification(IDevice hiDevice)
        {
            try
            {
                if (hiDevice != null)
                {
                    IService service = await _bleAdapter.GetService(hiDevice, "8B821572-0F0C-40BB-B422-3770FA72A864");
                    ICharacteristic characteristic =
                        await _bleAdapter.GetCharacteristic(
                            service, "C8F73C59-21B2-45B8-87F8-BD49A13EFF49");
                    Log.Message("Register for notification of fb4h char  :" + characteristic.Id + " in HI : " +
                                hiDevice.Id);
                    // DataReceived is the handler for all frames; without this registration no
                    // frame arrives and ReadFb4HData only ends by timeout.
                    bool registerInvocation = await _bleAdapter.StartNotify(characteristic,
                        DataReceived);
                    if (registerInvocation)
                    {
                        Log.Message("Fb4h notification registration is successfull");
                    }
                    else
                    {
                        Log.Message("Fb4h notification registration FAILED");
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
                    IService service = await _bleAdapter.GetService(hiDevice, "8B821572-0F0C-40BB-B422-3770FA72A864");
                    ICharacteristic characteristic =
                        await _bleAdapter.GetCharacteristic(
                            service, "C8F73C59-21B2-45B8-87F8-BD49A13EFF49");
                    Log.Message("Unsubscribe FB4H notification in HI : " + hiDevice.Id);
                    // StopNotify is not awaited, so this method can return before unsubscribing
                    // has finished.
                    _bleAdapter.StopNotify(characteristic);
                }
            }
            catch (Exception exception)
            {
                Log.Exception(exception);
            }
        }

        // read data from hi and formats it into list of byte arrays for either fb4h or config data
        private async Task<byte[]> ReadDataFromHi(IDevice hiDevice = null)
        {
            Log.Message("ReadDataFromHi invoked");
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
            Log.Message("GetFrame : Requested Frame number : " + frame);

            switch (protocol)
            {
                case EnumFileType.ConfigFile:
                    // The frame index is sent as a single byte, so frame numbers above 255 would
                    // wrap.
                    _commandProcessor.Process(new Command(EnumCommand.ConfigFile, (byte) frame, HiCommunicationMode.Ble));
                    break;
                case EnumFileType.Fb4H:
                    var pairedHis = _locator.Resolve<IBlePairingManager>().PairedHis;
                    var command = new Command(EnumCommand.Fb4H, (byte) frame, HiCommunicationMode.Ble)
                    {
                        HiSide = pairedHis.GetSideForHiDevice(hiDevice)
                    };
                    _commandProcessor.Process(command);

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

                Log.Message("DataReceived from HI : " + hiId + " from characteristic : " + uuid);
                Log.Message("ReceivedFrame : Received number of bytes : " + data.Length);
                var bytesAsStringBuilder = new StringBuilder();
                bytesAsStringBuilder.Append("\n\nHex fromat:\n\n");
                foreach (var b in data)
                {
                    bytesAsStringBuilder.AppendFormat("{0:x2} ", b);
                }
                Log.Message("ReceivedFrame : bytes : " + bytesAsStringBuilder);

                // The first byte of every notification is the frame index; the rest is payload. An
                // empty notification throws here and faults the pending read through the catch
                // below.
                byte framenumber = data[0];
                var filteredData = data.Skip(1).ToArray(); // split packet into opcode and coredata

                Log.Message("ReceivedFrame : Received Frame number : " + framenumber);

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
                Dispose();
                // The completion source is indexed by hiId, which was already checked at the top
                // of the method.
                if (_taskCompletionSourceForHi[hiId] != null)
                {
                    _taskCompletionSourceForHi[hiId].TrySetException(new Exception("Exception occured in DataReceived", exception));
                }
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
                Log.Exception(exception);
            }
        }
    }
}
