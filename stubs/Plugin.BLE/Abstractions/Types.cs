// Stand-in for Plugin.BLE's small abstraction types: DeviceState, BluetoothState, AdvertisementRecord,
// AdvertisementRecordType, ConnectParameters, CharacteristicWriteType and ConnectionInterval.
namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected,
        Limited
    }

    public enum BluetoothState
    {
        Unknown,
        Unavailable,
        Unauthorized,
        TurningOn,
        On,
        TurningOff,
        Off
    }

    /// <summary>The AD types of a BLE advertisement this stand-in sends.</summary>
    public enum AdvertisementRecordType
    {
        UuidsIncomplete128Bit = 0x06,
        ManufacturerSpecificData = 0xFF
    }

    /// <summary>One AD structure of an advertisement: its type and its bytes as they are sent over the air.</summary>
    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdvertisementRecordType Type { get; }
        public byte[] Data { get; }
    }

    public struct ConnectParameters
    {
        /// <summary>
        /// The stand-in's devices are always in range, so neither argument changes how a connection is made.
        /// </summary>
        public ConnectParameters(bool autoConnect = false, bool forceBleTransport = false)
        {
        }
    }

    public enum CharacteristicWriteType
    {
        Default,
        WithResponse,
        WithoutResponse
    }

    public enum ConnectionInterval
    {
        Normal,
        High,
        Low
    }
}
