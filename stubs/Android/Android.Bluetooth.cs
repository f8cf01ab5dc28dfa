// Stand-in for Mono.Android's Android.Bluetooth.BluetoothAdapter: only the intent action that asks the user to switch
// Bluetooth on (the radio itself is the Plugin.BLE stand-in's).
namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private BluetoothAdapter()
        {
        }
    }
}
