// Stand-in for Plugin.BLE's platform Service (IService): one GATT service of a device of the device file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    /// <summary>
    /// Looks only through the constructor's list, whereas Plugin.BLE discovers the device's
    /// characteristics when they are first requested.
    /// </summary>
    internal class Service : IService
    {
        public Service(Guid id, IList<Characteristic> characteristics)
        {
            Id = id;
            Characteristics = characteristics;
            foreach (var characteristic in characteristics)
            {
                characteristic.Owner = this;
            }
        }

        public Guid Id { get; }
        public IDevice Device => Owner;

        internal Device Owner { get; set; }
        internal IList<Characteristic> Characteristics { get; }

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id)
        {
            ICharacteristic characteristic = Characteristics.FirstOrDefault(c => c.Id == id);
            return Task.FromResult(characteristic);
        }
    }
}
