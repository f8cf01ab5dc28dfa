// Stand-in for Plugin.BLE's platform BluetoothLE class (behind CrossBluetoothLE.Current): the phone's radio,
// always available and switched on, with one adapter that knows the devices of the device file.
using System;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    internal class BluetoothLE : IBluetoothLE
    {
        private readonly Adapter _adapter;

        public BluetoothLE()
        {
            _adapter = new Adapter(DeviceFile.Load());
        }

        public BluetoothState State => BluetoothState.On;
        public bool IsAvailable => true;
        public bool IsOn => State == BluetoothState.On;
        public IAdapter Adapter => _adapter;

        internal Adapter Radio => _adapter;

        // The stand-in's radio never changes state, so nothing raises this.
#pragma warning disable CS0067
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
#pragma warning restore CS0067
    }
}
