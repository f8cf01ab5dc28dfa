// Stand-in for Plugin.BLE's platform Characteristic (ICharacteristic): reads give the stored bytes, writes store
// them, print "write <device name> <characteristic uuid> <hex>" and may make the device answer; ValueUpdated is
// raised for values the device sends while updates are started.
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Extensions;

namespace Plugin.BLE
{
    internal class Characteristic : ICharacteristic
    {
        private readonly object _valueLock = new object();
        private byte[] _value;

        public Characteristic(Guid id, byte[] value)
        {
            Id = id;
            _value = value ?? new byte[0];
        }

        public Guid Id { get; }
        public IService Service => Owner;
        /// <summary>
        /// WriteType is stored but never read here: each write stores the bytes and returns true,
        /// while Plugin.BLE uses it to choose a write with or without response.
        /// </summary>
        public CharacteristicWriteType WriteType { get; set; }

        internal Service Owner { get; set; }
        internal volatile bool IsNotifying;

        public byte[] Value
        {
            get
            {
                lock (_valueLock)
                {
                    return (byte[])_value.Clone();
                }
            }
        }

        public string StringValue => Encoding.UTF8.GetString(Value);

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        private Device Device => Owner.Owner;

        public async Task<byte[]> ReadAsync(CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (Device.State != DeviceState.Connected)
            {
                throw new CharacteristicReadException("Cannot read " + Id + ": " + Device.Name + " is not connected");
            }
            await Task.Yield();
            return Value;
        }

        public async Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            cancellationToken.ThrowIfCancellationRequested();
            if (Device.State != DeviceState.Connected)
            {
                throw new InvalidOperationException("Cannot write " + Id + ": " + Device.Name + " is not connected");
            }
            await Task.Yield();
            var written = (byte[])data.Clone();
            lock (_valueLock)
            {
                _value = written;
            }
            Console.Out.WriteLine("write " + Device.Name + " " + Id.ToString().ToUpperInvariant() + " " + Hex.Format(written));
            Device.AnswerWrite(this, written);
            return true;
        }

        public Task StartUpdatesAsync()
        {
            if (Device.State != DeviceState.Connected)
            {
                throw new InvalidOperationException("Cannot start updates of " + Id + ": " + Device.Name + " is not connected");
            }
            IsNotifying = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            IsNotifying = false;
            return Task.CompletedTask;
        }

        /// <summary>A value sent by the device: stored, and passed to the ValueUpdated handlers if it is notified over a live link.</summary>
        internal void Receive(byte[] value, bool connected)
        {
            lock (_valueLock)
            {
                _value = (byte[])value.Clone();
            }
            if (!connected || !IsNotifying)
            {
                return;
            }
            var handlers = ValueUpdated;
            if (handlers == null)
            {
                return;
            }
            foreach (EventHandler<CharacteristicUpdatedEventArgs> handler in handlers.GetInvocationList())
            {
                try
                {
                    handler(this, new CharacteristicUpdatedEventArgs { Characteristic = this });
                }
                catch (Exception exception)
                {
                    // The radio's thread has no caller to hand this to.
                    Console.Error.WriteLine("Plugin.BLE stand-in: a ValueUpdated handler of " + Id + " threw: " + exception);
                }
            }
        }
    }
}
