// Stand-in for Plugin.BLE's CrossBluetoothLE: the static entry point to the phone's Bluetooth LE radio.
// Current is never null, nor its Adapter; the radio is created on first use and loads the device file then.
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        private static readonly Lazy<BluetoothLE> _current = new Lazy<BluetoothLE>(() => new BluetoothLE());

        public static IBluetoothLE Current => _current.Value;

        internal static BluetoothLE Radio => _current.Value;
    }
}
