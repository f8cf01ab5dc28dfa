/*
 * Contract that Bootstrapper maps to HiConfigurationInfoService, letting consumers read and set
 * side, mode, pairing state and addresses, and query both pairing checks.
 */
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Core.Services
{
    public interface IHiConfigurationInfoService
    {
        EnumSide HiSide { get; set; }

        HiCommunicationMode HiCommunicationMode { get; set; }

        HiAccusticState HiAccusticState { get; set; }

        string LeftHiBleAddress { get; set; }

        string RightHiBleAddress { get; set; }

        bool IsBluetoothPairingAvailable();

        bool IsAccusticallyPaired();
    }
}
