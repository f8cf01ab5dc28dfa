/*
 * Declares streaming volume reads, sends and per-device notification registration, all expressed
 * in slider values.
 */
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.Communication
{
    public interface IObleVolumeManager
    {
        int ObleStepCount { get; }

        /// <summary>
        /// Returns the volume as a slider value.
        /// </summary>
        Task<int> ReadObleVolume();

        int GetLatestObleVolume();

        Task<bool> RegisterObleVolume(IDevice hi);

        Task UnRegisterObleVolume(IDevice hi);

        /// <summary>
        /// Takes the same slider unit that ReadObleVolume returns, with ObleStepCount exposed
        /// alongside it.
        /// </summary>
        void SendObleVolumeCommand(int sliderValue);
    }
}
