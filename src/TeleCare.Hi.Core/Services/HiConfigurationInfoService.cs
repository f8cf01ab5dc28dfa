/*
 * Holds the configured side, communication mode, acoustic pairing state and left and right BLE
 * addresses as settable properties, and derives two pairing checks from the mode and the state.
 */
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Core.Services
{
    public class HiConfigurationInfoService : IHiConfigurationInfoService
    {
        public EnumSide HiSide { get; set; }

        public HiCommunicationMode HiCommunicationMode { get; set; }

        public HiAccusticState HiAccusticState { get; set; }

        public string LeftHiBleAddress { get; set; }

        public string RightHiBleAddress { get; set; }

        /// <summary>
        /// True for BluetoothLe and AccusticCommandsBluetoothDataLogging; None and Accustic give
        /// false. Equals compares the boxed enum values.
        /// </summary>
        public bool IsBluetoothPairingAvailable()
        {
            var isBlePairingAvailable = Equals(HiCommunicationMode, HiCommunicationMode.BluetoothLe);
            var isAccusticAndDatalogginPairingAvailable = Equals(HiCommunicationMode,
                HiCommunicationMode.AccusticCommandsBluetoothDataLogging);
            return isBlePairingAvailable || isAccusticAndDatalogginPairingAvailable;
        }

        /// <summary>
        /// Only Paired counts; None and PairingFailed give false.
        /// </summary>
        public bool IsAccusticallyPaired()
        {
            return Equals(HiAccusticState, HiAccusticState.Paired);
        }
    }
}
