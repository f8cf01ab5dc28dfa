// Stand-in for Mono.Android's Android.Bluetooth: BluetoothAdapter (only the intent action that asks the user to switch
// Bluetooth on), BluetoothDevice (its bond) and Bond. The radio itself is the Plugin.BLE stand-in's: a BluetoothDevice
// is what Plugin.BLE's IDevice.NativeDevice gives (this assembly registers the factory when it loads), and its bond is
// the radio's record (Plugin.BLE.NativeDevices: the devices file's "paired", then what CreateBond made).
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Plugin.BLE.Abstractions.Contracts;
using NativeDevices = Plugin.BLE.NativeDevices;

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private BluetoothAdapter()
        {
        }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
        public const string ExtraPreviousBondState = "android.bluetooth.device.extra.PREVIOUS_BOND_STATE";

        private readonly IDevice _device;
        private readonly object _gate = new object();
        private bool _bonding;

        private BluetoothDevice(IDevice device)
        {
            _device = device;
        }

        public Bond BondState
        {
            get
            {
                lock (_gate)
                {
                    return _bonding ? Bond.Bonding : NativeDevices.IsBonded(_device) ? Bond.Bonded : Bond.None;
                }
            }
        }

        // As on Android: false when the device is already bonded or bonding; otherwise bonding starts (recorded as
        // CreateBond) and the answer comes by BOND_STATE_CHANGED broadcasts on the main thread (Bonding, then Bonded),
        // to the receivers registered with Context.RegisterReceiver. Here the bonding always succeeds, with no dialog.
        public bool CreateBond()
        {
            lock (_gate)
            {
                if (_bonding || NativeDevices.IsBonded(_device))
                {
                    return false;
                }
                _bonding = true;
            }
            ActivityHost.Record(new PlatformCall(CallKind.CreateBond, null) { Text = _device.Name + " (" + _device.Id + ")", Target = this });
            Looper.MainLooper.Post(() => BroadcastBondState(Bond.Bonding, Bond.None), 0);
            Looper.MainLooper.Post(() =>
            {
                lock (_gate)
                {
                    NativeDevices.SetBonded(_device, true);
                    _bonding = false;
                }
                BroadcastBondState(Bond.Bonded, Bond.Bonding);
            }, 0);
            return true;
        }

        public override string ToString() => _device.Name + " (" + _device.Id + ")";

        private static void BroadcastBondState(Bond state, Bond previous)
        {
            var intent = new Intent(ActionBondStateChanged)
                .PutExtra(ExtraBondState, (int)state)
                .PutExtra(ExtraPreviousBondState, (int)previous);
            ActivityHost.DeliverBroadcast(intent);
        }

        // Plugin.BLE hands out a BluetoothDevice as each device's NativeDevice once this assembly is loaded (CA2255: the
        // platform stand-in, not a library, registers itself with the radio, as the real platform is there from the start).
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterWithRadio()
        {
            NativeDevices.Factory = device => new BluetoothDevice(device);
        }
#pragma warning restore CA2255
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12,
    }
}
