/*
 * Enums for the brand, the equalizer band and the acoustic command codes. The command enums are
 * byte-backed, so casting a member to byte gives the command byte that CommandSender puts in a
 * tone frame. Their numbers lie outside the 0-65 that CommandEnumList's stepped features use.
 */
namespace ARC.Core
{
    public enum EnumBrandCode
    {
        /// <summary>
        /// This is the only member, so it is also the default value of ARCDatabase.Brand.
        /// </summary>
        Siemens
    }

    public enum EnumBand
    {
        BAND1,
        BAND2,
        BAND3,
        BAND4
    }

    /// <summary>
    /// Speech-in-loud-noise focus; the command codes (see CommandEnumList for the whole code table).
    /// </summary>
    public enum CommandSLNF : byte
    {
        /// <summary>
        /// No fixed direction: the hearing aids' own microphone mode.
        /// </summary>
        UseDefaultMicrophones = 71,
        UseSlnfAndUseFront = 72,
        UseSlnfAndUseBack = 73,
        UseSlnfAndUseLeft = 74,
        UseSlnfAndUseRight = 75
    }

    public enum CommandReceiverMute : byte
    {
        Mute = 90,
        Unmute = 91
    }

    /// <summary>
    /// Equalizer band 1 gain: Value1..Value8 are -12, -9, -6, -3, 0, 3, 6 and 9 dB.
    /// </summary>
    public enum CommandEqualizerBand1 : byte
    {
        /// <summary>
        /// Each member after the first counts up by one, so Value1..Value8 are 100..107 and band 2
        /// starts right after, at 108.
        /// </summary>
        WriteRW_EqualizerBand1Value1 = 100,
        WriteRW_EqualizerBand1Value2,
        WriteRW_EqualizerBand1Value3,
        WriteRW_EqualizerBand1Value4,
        WriteRW_EqualizerBand1Value5,
        WriteRW_EqualizerBand1Value6,
        WriteRW_EqualizerBand1Value7,
        WriteRW_EqualizerBand1Value8
    }

    public enum CommandEqualizerBand2 : byte
    {
        WriteRW_EqualizerBand2Value1 = 108,
        WriteRW_EqualizerBand2Value2,
        WriteRW_EqualizerBand2Value3,
        WriteRW_EqualizerBand2Value4,
        WriteRW_EqualizerBand2Value5,
        WriteRW_EqualizerBand2Value6,
        WriteRW_EqualizerBand2Value7,
        WriteRW_EqualizerBand2Value8
    }

    public enum CommandEqualizerBand3 : byte
    {
        WriteRW_EqualizerBand3Value1 = 116,
        WriteRW_EqualizerBand3Value2,
        WriteRW_EqualizerBand3Value3,
        WriteRW_EqualizerBand3Value4,
        WriteRW_EqualizerBand3Value5,
        WriteRW_EqualizerBand3Value6,
        WriteRW_EqualizerBand3Value7,
        WriteRW_EqualizerBand3Value8
    }

    public enum CommandEqualizerBand4 : byte
    {
        /// <summary>
        /// With 8 codes a band, a band's Value1 is 100 + 8 × (band − 1), which gives 124 for band
        /// 4. This band then ends at 131, the top of the 100-131 range.
        /// </summary>
        WriteRW_EqualizerBand4Value1 = 124,
        WriteRW_EqualizerBand4Value2,
        WriteRW_EqualizerBand4Value3,
        WriteRW_EqualizerBand4Value4,
        WriteRW_EqualizerBand4Value5,
        WriteRW_EqualizerBand4Value6,
        WriteRW_EqualizerBand4Value7,
        WriteRW_EqualizerBand4Value8
    }
}
