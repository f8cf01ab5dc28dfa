namespace Acoustic.Core.BusinessLayer.AcousticInterface
{
    public interface IAcousticPairingManager
    {
        /// <summary>
        /// A new acoustic address, a random pairing channel 1..15 (0 means no address).
        /// </summary>
        byte GetPairingAddress();
    }
}
