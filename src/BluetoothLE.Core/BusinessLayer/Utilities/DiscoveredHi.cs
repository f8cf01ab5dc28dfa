using System.Collections.Generic;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Utilities
{
    /// <summary>
    /// One entry of the Android pairing list: a single aid, or a binaural pair (EarSide Both) found
    /// through their partner ids. Guids are the device ids of its aids, Rssi their signal strength by
    /// ear side, and Id the value AndroidPairingManager.Pair takes for it.
    /// </summary>
    public class DiscoveredHi
    {
        public DiscoveredHi(EnumEarSide earSide, string hiName, int id, bool isMonaural, List<string> guids,
            Dictionary<EnumEarSide, int> rssi)
        {
            EarSide = earSide;
            HiName = hiName;
            Id = id;
            IsMonaural = isMonaural;
            Guids = guids;
            Rssi = rssi;
        }

        public EnumEarSide EarSide { get; private set; }

        /// <summary>
        /// Settable, so the pairing screen can add which ears were found.
        /// </summary>
        public string HiName { get; set; }

        public int Id { get; private set; }

        public bool IsMonaural { get; private set; }

        public List<string> Guids { get; private set; }

        public Dictionary<EnumEarSide, int> Rssi { get; private set; }
    }
}
