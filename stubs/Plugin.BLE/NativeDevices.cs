// Stand-in for what Plugin.BLE's IDevice.NativeDevice hands out, and for the phone OS's record of bonded devices
// (no counterpart in Plugin.BLE). On Android the plugin gives the platform's BluetoothDevice; this assembly must not
// reference the platform (the shared app uses it too), so the platform stand-in (stubs/Android) registers how to make
// its device object when it loads. The bond lives here, with the radio: the devices file's "paired" is its first value.
using System;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    public static class NativeDevices
    {
        /// <summary>
        /// Makes the platform's object for a device of this radio (asked once per device, on the first NativeDevice).
        /// Unset, or answering null, NativeDevice is the radio's own device object.
        /// </summary>
        public static Func<IDevice, object> Factory { get; set; }

        /// <summary>Whether the phone's OS is bonded with the device (false for a device this radio does not know).</summary>
        public static bool IsBonded(IDevice device)
        {
            var known = Find(device);
            return known != null && known.Paired;
        }

        /// <summary>
        /// The OS bonds with the device (or forgets the bond): a bonded device is listed by
        /// GetSystemConnectedOrPairedDevices while disconnected. False for a device this radio does not know.
        /// </summary>
        public static bool SetBonded(IDevice device, bool bonded)
        {
            var known = Find(device);
            if (known == null)
            {
                return false;
            }
            known.Paired = bonded;
            return true;
        }

        private static Device Find(IDevice device)
        {
            return device == null ? null : device as Device ?? CrossBluetoothLE.Radio.Radio.Find(device.Id);
        }
    }
}
