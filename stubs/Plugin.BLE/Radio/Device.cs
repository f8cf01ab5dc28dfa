// Stand-in for Plugin.BLE's platform Device (IDevice), and for the hearing aid itself: its advertisement,
// its GATT table with the stored values, and the answers it gives to writes (notifications on other characteristics).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    internal class Device : IDevice
    {
        /// <summary>How long the device takes to answer a write, in milliseconds.</summary>
        private const int AnswerDelay = 10;

        private readonly object _deliveryLock = new object();
        private Task _deliveries = Task.CompletedTask;
        private volatile DeviceState _state = DeviceState.Disconnected;
        private volatile bool _paired;
        private object _nativeDevice;

        public Device(Guid id, string name, int rssi, bool paired, IList<AdvertisementRecord> advertisementRecords,
            IList<Guid> advertisedServices, IList<Service> services, IList<Answer> answers)
        {
            Id = id;
            Name = name;
            Rssi = rssi;
            _paired = paired;
            AdvertisementRecords = advertisementRecords;
            AdvertisedServices = advertisedServices;
            Services = services;
            Answers = answers;
            foreach (var service in services)
            {
                service.Owner = this;
            }
        }

        public Guid Id { get; }
        public string Name { get; }
        public int Rssi { get; }
        public IList<AdvertisementRecord> AdvertisementRecords { get; }

        public DeviceState State
        {
            get { return _state; }
            internal set { _state = value; }
        }

        internal Adapter Adapter { get; set; }

        /// <summary>
        /// Bonded with the phone's OS, so GetSystemConnectedOrPairedDevices lists it while disconnected. The devices
        /// file gives the first value; a bond made through the platform (NativeDevices.SetBonded) sets it.
        /// </summary>
        internal bool Paired
        {
            get { return _paired; }
            set { _paired = value; }
        }

        public object NativeDevice
        {
            get
            {
                lock (_deliveryLock)
                {
                    if (_nativeDevice == null)
                    {
                        _nativeDevice = NativeDevices.Factory?.Invoke(this);
                    }
                    return _nativeDevice ?? this;
                }
            }
        }

        internal IList<Guid> AdvertisedServices { get; }
        internal IList<Service> Services { get; }
        internal IList<Answer> Answers { get; }

        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Services are discovered over the connection; a disconnected device shows none.
            IService service = State == DeviceState.Connected ? Services.FirstOrDefault(s => s.Id == id) : null;
            return Task.FromResult(service);
        }

        public Task<bool> UpdateRssiAsync()
        {
            return Task.FromResult(State == DeviceState.Connected);
        }

        public Task<int> RequestMtuAsync(int requestValue)
        {
            // BLE allows an ATT MTU from 23 to 517 bytes; the device accepts whatever lies in that range.
            return Task.FromResult(Math.Clamp(requestValue, 23, 517));
        }

        public bool UpdateConnectionInterval(ConnectionInterval interval)
        {
            return State == DeviceState.Connected;
        }

        public override string ToString()
        {
            return Name + " (" + Id + ")";
        }

        internal bool HasService(Guid serviceId)
        {
            return Services.Any(s => s.Id == serviceId);
        }

        internal Characteristic FindCharacteristic(Guid characteristicId)
        {
            return Services.SelectMany(s => s.Characteristics).FirstOrDefault(c => c.Id == characteristicId);
        }

        /// <summary>The connection is gone: the link's notification subscriptions go with it.</summary>
        internal void Drop()
        {
            State = DeviceState.Disconnected;
            foreach (var characteristic in Services.SelectMany(s => s.Characteristics))
            {
                characteristic.IsNotifying = false;
            }
        }

        /// <summary>
        /// Called after a write was stored: the first answer rule that matches sets its characteristic's value (its first
        /// Keep bytes as they are when the answer is delivered, after the deliveries ahead of it, then the written value
        /// carried into it) and notifies it.
        /// </summary>
        internal void AnswerWrite(Characteristic written, byte[] data)
        {
            var answer = Answers.FirstOrDefault(a => a.On == written.Id && data.Length >= a.Prefix.Length && data.Take(a.Prefix.Length).SequenceEqual(a.Prefix));
            if (answer == null)
            {
                return;
            }
            var notified = FindCharacteristic(answer.Notify);
            if (notified != null)
            {
                Deliver(notified, () => Carry(answer, data, notified.Value.Take(answer.Keep).Concat(answer.Value.Skip(answer.Keep)).ToArray()), AnswerDelay);
            }
        }

        /// <summary>
        /// Puts the written byte after the rule's prefix into the CarryBits bits of the value from CarryBit on (bit 0 the
        /// first byte's most significant, as the app's parsers count), flipping the rule value's bits there: a field the
        /// aid stores inverted, as the volume, is all ones in the rule's value.
        /// </summary>
        private static byte[] Carry(Answer answer, byte[] written, byte[] value)
        {
            if (written.Length <= answer.Prefix.Length)
            {
                return value;
            }
            var carried = written[answer.Prefix.Length];
            for (var n = 0; n < answer.CarryBits; n++)
            {
                var bit = answer.CarryBit + n;
                var mask = 0x80 >> (bit % 8);
                var set = ((answer.Value[bit / 8] & mask) != 0) ^ (((carried >> (answer.CarryBits - 1 - n)) & 1) == 1);
                value[bit / 8] = (byte)(set ? value[bit / 8] | mask : value[bit / 8] & ~mask);
            }
            return value;
        }

        /// <summary>
        /// Sets a characteristic's value from the device side and, if updates were started on it and the device
        /// is connected, raises its ValueUpdated. Deliveries of one device run one after another, in order, off
        /// the caller's thread, each value made when its turn comes; the task completes once the handlers have run.
        /// </summary>
        internal Task Deliver(Characteristic characteristic, Func<byte[]> value, int delay)
        {
            lock (_deliveryLock)
            {
                _deliveries = _deliveries.ContinueWith(async _ =>
                {
                    if (delay > 0)
                    {
                        await Task.Delay(delay);
                    }
                    characteristic.Receive(value(), State == DeviceState.Connected);
                }, TaskScheduler.Default).Unwrap();
                return _deliveries;
            }
        }
    }

    /// <summary>
    /// One answer rule of the device file: a write on On that starts with Prefix makes the device notify Value on Notify,
    /// whose first Keep bytes stay as they were and whose CarryBits bits from CarryBit on take the written byte after Prefix.
    /// </summary>
    internal class Answer
    {
        public Guid On { get; set; }
        public byte[] Prefix { get; set; }
        public Guid Notify { get; set; }
        public byte[] Value { get; set; }
        public int Keep { get; set; }
        public int CarryBit { get; set; }
        public int CarryBits { get; set; }
    }
}
