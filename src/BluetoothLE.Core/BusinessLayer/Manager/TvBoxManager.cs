using System.Linq;
using BluetoothLE.Core.BusinessLayer.BondedDevices;
using BluetoothLE.Core.BusinessLayer.Commands;
using BluetoothLE.Core.BusinessLayer.Communication;

namespace BluetoothLE.Core.BusinessLayer.Manager
{
    /// <summary>
    /// Finds the TV box among the devices bonded to the aids, as BondingService last reported them,
    /// and switches streaming from it on and off with the TV box stream command (1 start, 0 stop) to
    /// both aids. The streaming state is the one last commanded; register this class once.
    /// </summary>
    public class TvBoxManager : ITvBoxManager
    {
        private const byte StartStream = 0x01;
        private const byte StopStream = 0x00;
        private readonly IBondingService _bondingService;
        private readonly IBleCommandManager _bleCommandManager;
        private bool _isStreamingActive;

        public TvBoxManager(IBondingService bondingService, IBleCommandManager bleCommandManager)
        {
            _bondingService = bondingService;
            _bleCommandManager = bleCommandManager;
        }

        public bool IsTvBoxAvailable()
        {
            return GetTvBox() != null;
        }

        public bool IsStreamingActive()
        {
            return _isStreamingActive;
        }

        public void StartStreaming()
        {
            _isStreamingActive = true;
            _bleCommandManager.ExecuteCommand(new Command(EnumCommand.TvBoxStream, StartStream));
        }

        public void StopStreaming()
        {
            _isStreamingActive = false;
            _bleCommandManager.ExecuteCommand(new Command(EnumCommand.TvBoxStream, StopStream));
        }

        /// <summary>
        /// The first TV box of the bonded devices, or null while none is known (also before bonded
        /// device discovery has run).
        /// </summary>
        public BondedDevice GetTvBox()
        {
            var bondedDevices = _bondingService.GetAllBondedDevices();
            return bondedDevices?.FirstOrDefault(device => device != null && EnumBondedDeviceType.TVBox == device.DeviceType);
        }
    }
}
