/*
 * Names the link and app settings the layers read and write: mode, brand, language, paired side,
 * each side's acoustic and RF address, and pairing, program and mute flags. Every member has a
 * public setter, so any holder of the interface can change any value.
 */
using Foundation.Core.BusinessLayer.Configuration;

namespace Foundation.Core.BusinessLayer.DBManager
{
    /// <summary>
    /// The hearing-aid link state the app and the Bluetooth LE stack share: mode, paired sides and their addresses.
    /// </summary>
    public interface IFoundationConfigurationManager
    {
        EnumAppMode AppMode { get; set; }
        EnumBrand AppBrand { get; set; }
        EnumLanguage Language { get; set; }
        EnumEarSide PairedHiSide { get; set; }
        /// <summary>
        /// Acoustic addresses are one byte per side, while the RF addresses below are strings.
        /// </summary>
        byte AcousticAddressLeft { get; set; }
        byte AcousticAddressRight { get; set; }
        string RfAddressLeft { get; set; }
        string RfAddressRight { get; set; }
        int CurrentProgram { get; set; }
        bool IsAadEnabled { get; set; }
        bool IsAcousticPairingDone { get; set; }
        bool IsRfPairingDone { get; set; }
        bool IsBinuaralPairing { get; set; }
        bool IsFitBitZoneEnabled { get; set; }
        bool IsHiInRfState { get; set; }
        bool ActualHiRfState { get; set; }
        bool IsReceiverMuted { get; set; }
        byte LowBatteryInterval { get; set; }
    }
}
