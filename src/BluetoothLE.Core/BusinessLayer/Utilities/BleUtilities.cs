using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Utilities
{
    public class BleUtilities
    {
        /// <summary>
        /// The acoustic (ARC) address the app's tone commands carry for an aid given a pairing address:
        /// the channel (1..15) stays in the low nibble and the brand code of the app,
        /// AppData.ApplicationBrand (its low four bits), goes in the high nibble, so the aids of one
        /// brand answer only that brand's tones. With the Common brand (0) the address stays as it is.
        /// Example: channel 5 with Belverio (1) gives 0x15.
        /// </summary>
        public byte GetBrandedPairingAddress(byte pairingAddress)
        {
            return (byte)(((int)AppData.ApplicationBrand << 4) | (pairingAddress & 0x0F));
        }
    }
}
