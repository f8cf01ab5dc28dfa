/*
 * Declares the Bluetooth LE adapter contract over Plugin.BLE types: find or list devices, connect
 * and disconnect, then chain GetService on a connected device into GetCharacteristic to read,
 * write or subscribe to that characteristic. Connection changes reach a registered callback as
 * EnumBleConnectionState values.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public interface IBleAdapter
    {
        bool GetBleState();
        bool IsDeviceConnected(IDevice device);
        Task<IList<IDevice>> GetDevices(Guid[] guids = null);

        IList<IDevice> GetConnectedDevices();
        Task<bool> ConnectWithTimeout(IDevice device, int timeOut, bool isAutoConnectable = false);
        Task<bool> Connect(IDevice device, bool isAutoConnect = false);
        Task Disconnect(IDevice device);
        Task<IService> GetService(IDevice connectedDevice, string serviceUuid);
        Task<ICharacteristic> GetCharacteristic(IService service, string characteristicUuid);
        Task<byte[]> Read(ICharacteristic characteristic);
        Task<bool> Write(ICharacteristic characteristic, byte[] dataBytes);
        /// <summary>
        /// Notified data reaches the callback as two strings plus the value bytes; StopNotify on
        /// the same characteristic is the matching call.
        /// </summary>
        Task<bool> StartNotify(ICharacteristic characteristic, Action<string, string, byte[]> callback);
        void StopNotify(ICharacteristic characteristic);
        void RegisterConnectionState(Action<IDevice, EnumBleConnectionState> callback);
        void UnRegisterConnectionState();
        List<IDevice> GetPairedDevicesAndroid();
    }
}
