/*
 * Lets a listener receive connection changes as EnumBleConnectionState values.
 */
namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public interface IBleConnectionCallback
    {
        void ConnectionChanged(EnumBleConnectionState connectionState);
    }
}
