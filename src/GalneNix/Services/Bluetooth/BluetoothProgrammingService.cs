/*
 * Reboots a device over BLE through its programming service by a fixed four-step exchange: request
 * programming mode, write a device type through the bonding service, start high-performance mode,
 * then stop programming mode. The three programming-service writes go to the transmit
 * characteristic. Each of them waits for a notification on the receive characteristic, which
 * OnValueUpdated turns into completion of the shared _receivedWriteAnswer source. A step that
 * fails, or gets no answer within 5 seconds, ends the sequence with a failed TryRebootHiResult
 * carrying the exception message.
 */
using BluetoothLE.Core.BusinessLayer.Communication;
using GalneNix.Models.Bluetooth;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GalneNix.Services.Bluetooth
{
    public class BluetoothProgrammingService : IBluetoothProgrammingService
    {
        private const string ProgrammingServiceUuid = "C8F7A831-21B2-45B8-87F8-BD49A13EFF49";
        private static readonly Guid TransmitCharacteristicUuid = Guid.Parse("c8f79c9a-21b2-45b8-87f8-bd49a13eff49");
        private static readonly Guid ReceiveCharacteristicUuid = Guid.Parse("c8f73dc3-21b2-45b8-87f8-bd49a13eff49");
        private static readonly byte[] ProgramModeRequestMessage = { 0x00, 0x0C, 0x0C, 0x0C, 0x0C, 0x0C, 0x0C };
        private static readonly byte[] StartHighPerformanceMessage = { 0x04 };
        private static readonly byte[] ProgramModeStopMessage = { 0x02 };

        private readonly IBleAdapter _bleAdapter;
        private readonly IBluetoothBondingService _bluetoothBondingService;
        /// <summary>
        /// Completed by OnValueUpdated for whichever step is waiting; each waiting step needs its
        /// own fresh source, set before its write.
        /// </summary>
        private TaskCompletionSource<bool> _receivedWriteAnswer;

        public BluetoothProgrammingService(IBleAdapter bleAdapter, IBluetoothBondingService bluetoothBondingService)
        {
            _bleAdapter = bleAdapter;
            _bluetoothBondingService = bluetoothBondingService;
        }

        public async Task<TryRebootHiResult> TryRebootHi(IDevice deviceToReboot)
        {
            ICharacteristic transmitCharacteristic;
            ICharacteristic receiveCharacteristic;
            try
            {
                var programmingService = await GetProgrammingService(deviceToReboot);
                transmitCharacteristic = await programmingService.GetCharacteristicAsync(TransmitCharacteristicUuid);
                receiveCharacteristic = await programmingService.GetCharacteristicAsync(ReceiveCharacteristicUuid);
                // Attaching before StartUpdatesAsync means a notification arriving as soon as
                // updates begin already reaches OnValueUpdated.
                receiveCharacteristic.ValueUpdated += OnValueUpdated;
                await receiveCharacteristic.StartUpdatesAsync();
            }
            catch (Exception e)
            {
                // Lookup and subscription failures are reported as a failed result without writing
                // anything.
                return new TryRebootHiResult(false, e.Message);
            }
            // The source is created before the first write, so an answer that arrives quickly
            // completes this source rather than being lost.
            _receivedWriteAnswer = new TaskCompletionSource<bool>();

            try
            {
                // The 5-second token covers the first write and its answer; each later answer has
                // its own 5-second wait.
                using (var cancellationTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {

                    var resultStartProgrammingMode = await StartProgrammingModeAsync(transmitCharacteristic, cancellationTokenSource);
                    if (!resultStartProgrammingMode.Success)
                    {
                        return resultStartProgrammingMode;
                    }

                    // This write is not followed by a wait for a receive-characteristic answer;
                    // success is only the bonding service's own write result.
                    var resultWriteDeviceType = await _bluetoothBondingService.WriteDeviceType(deviceToReboot, new byte[] { 0x06 });
                    if (!resultWriteDeviceType.Success)
                    {
                        return new TryRebootHiResult(false, resultWriteDeviceType.Message);
                    }

                    var resultStartHighPerformanceMode = await StartHighPerformanceMode(transmitCharacteristic);
                    if (!resultStartHighPerformanceMode.Success)
                    {
                        return resultStartHighPerformanceMode;
                    }

                    var resultStopProgrammingMode = await StopProgrammingMode(transmitCharacteristic);
                    if (!resultStopProgrammingMode.Success)
                    {
                        return resultStopProgrammingMode;
                    }
                }
            }
            finally
            {
                // Detaches the handler on every path once the subscription succeeded, including
                // early returns and exceptions inside the sequence.
                receiveCharacteristic.ValueUpdated -= OnValueUpdated;
            }

            // A null message marks success.
            return new TryRebootHiResult(true, null);
        }


        private async Task<TryRebootHiResult> StartProgrammingModeAsync(ICharacteristic transmitCharacteristic , CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                await transmitCharacteristic.WriteAsync(ProgramModeRequestMessage, cancellationTokenSource.Token);
                // Waiting inside the try means a missing answer returns a failure.
                await WaitForAnswerAsync(cancellationTokenSource.Token);
            }
            catch (Exception e)
            {
                return new TryRebootHiResult(false, e.Message);
            }
            return new TryRebootHiResult(true, null);
        }

        private async Task WaitForAnswerAsync(CancellationToken cancellationToken)
        {
            var answer = _receivedWriteAnswer;
            // The source is copied to a local, so the timeout cancels the one being awaited even
            // if the field is replaced meanwhile. On timeout the await throws a
            // TaskCanceledException, which the calling step catches and turns into a failed
            // result.
            using (cancellationToken.Register(() => answer.TrySetCanceled()))
            {
                await answer.Task;
            }
        }

        private async Task<TryRebootHiResult> StartHighPerformanceMode(ICharacteristic transmitCharacteristic)
        {
            // A new source is set before the write, because the previous step's source is already
            // completed and TrySetResult on it would be ignored.
            _receivedWriteAnswer = new TaskCompletionSource<bool>();
            try
            {
                await transmitCharacteristic.WriteAsync(StartHighPerformanceMessage);
                // The 5-second timeout starts after the write finishes, so the write itself is not
                // time-limited here.
                using (var answerTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    await WaitForAnswerAsync(answerTimeout.Token);
                }
                return new TryRebootHiResult(true, null);
            }
            catch (Exception e)
            {
                return new TryRebootHiResult(false, e.Message);
            }
        }

        private async Task<TryRebootHiResult> StopProgrammingMode(ICharacteristic transmitCharacteristic)
        {
            // Same fresh-source-then-write order as the high-performance step.
            _receivedWriteAnswer = new TaskCompletionSource<bool>();
            try
            {
                await transmitCharacteristic.WriteAsync(ProgramModeStopMessage);
                using (var answerTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                {
                    await WaitForAnswerAsync(answerTimeout.Token);
                }
                return new TryRebootHiResult(true, null);
            }
            catch(Exception e)
            {
                return new TryRebootHiResult(false, e.Message);
            }
        }

        private void OnValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs e)
        {
            string succeededBoolString = BitConverter.ToString(e.Characteristic.Value);
            // Any notification completes the wait, whatever bytes it carries; TrySetResult makes a
            // second notification for the same source a no-op.
            _receivedWriteAnswer.TrySetResult(true);
        }

        private async Task<IService> GetProgrammingService(IDevice deviceToReadOut)
        {
            return await _bleAdapter.GetService(deviceToReadOut, ProgrammingServiceUuid);
        }
    }


}
