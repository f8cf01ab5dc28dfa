using BluetoothLE.Core.BusinessLayer.BondedDevices;

namespace BluetoothLE.Core.BusinessLayer.Manager
{
    /// <summary>
    /// Streaming from a TV box bonded to the hearing aids.
    /// </summary>
    public interface ITvBoxManager
    {
        bool IsTvBoxAvailable();
        bool IsStreamingActive();
        void StartStreaming();
        void StopStreaming();
        BondedDevice GetTvBox();
    }
}
