// Stand-in for the hearing aids' own side of the link (no counterpart in Plugin.BLE): lets a host console or a
// test act as the device, sending a new characteristic value (ValueUpdated) or dropping the connection.
using System;
using System.Threading.Tasks;

namespace Plugin.BLE
{
    public static class DeviceSide
    {
        /// <summary>
        /// The device sets the characteristic's value and, if it is connected and updates were started on the
        /// characteristic, notifies it (ValueUpdated, raised off the caller's thread). The task gives false when the
        /// device file has no such device or characteristic, and completes once the handlers have run.
        /// </summary>
        public static async Task<bool> Send(Guid deviceId, Guid characteristicId, byte[] value)
        {
            var device = CrossBluetoothLE.Radio.Radio.Find(deviceId);
            var characteristic = device?.FindCharacteristic(characteristicId);
            if (characteristic == null)
            {
                return false;
            }
            await device.Deliver(characteristic, () => value ?? new byte[0], 0);
            return true;
        }

        /// <summary>
        /// The device goes away (out of range, battery empty): it becomes Disconnected and the adapter raises
        /// DeviceConnectionLost. False when it is unknown or was not connected. It can be connected again.
        /// </summary>
        public static bool LoseConnection(Guid deviceId)
        {
            var adapter = CrossBluetoothLE.Radio.Radio;
            var device = adapter.Find(deviceId);
            return device != null && adapter.LoseConnection(device);
        }
    }
}
