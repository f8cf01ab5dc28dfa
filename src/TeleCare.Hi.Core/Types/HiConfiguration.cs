/*
 * The communication modes and acoustic pairing outcomes that HiConfigurationInfoService tests
 * against.
 */
namespace TeleCare.Hi.Core.Types
{
    public enum HiCommunicationMode
    {
        None,
        Accustic,
        BluetoothLe,
        AccusticCommandsBluetoothDataLogging
    }

    public enum HiAccusticState
    {
        None,
        Paired,
        PairingFailed
    }
}
