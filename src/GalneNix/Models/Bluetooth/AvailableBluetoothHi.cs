/*
 * Value pairing a device id with its display name, both set through the constructor; a default
 * instance has both null.
 */
namespace GalneNix.Models.Bluetooth
{
    public struct AvailableBluetoothHi
    {
        public string Id { get; private set; }

        public string Name { get; private set; }

        public AvailableBluetoothHi(string id, string name) : this()
        {
            Id = id;
            Name = name;
        }
    }
}
