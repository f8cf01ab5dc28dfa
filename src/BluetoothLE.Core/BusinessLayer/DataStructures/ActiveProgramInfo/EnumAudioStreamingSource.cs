namespace BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo
{
    /// <summary>
    /// Values are fixed explicitly, so existing numbers must not change; new sources belong before
    /// or after the fixed range without renumbering. Reserved is 15.
    /// </summary>
    public enum EnumAudioStreamingSource
    {
        None = 0,
        MfiDevice = 1,

        TvBoxMono = 2,
        TvBoxStereo = 3,
        TvBoxSurround = 4,

        PhoneClipMusic = 5,
        PhoneClipTelecoil = 6,
        PhoneClipRemoteMicPartner = 7,
        PhoneClipRemoteMicTable = 8,
        PhoneClipeLineIn = 9,
        PhoneClipDai = 10,
        PhoneClipHfpNarrowBand = 11,
        PhoneClipHfpWideBand = 12,
        TelecoilPhone = 13,

        Dai = 14,

        Reserved = 15,

        /// <summary>
        /// The app's names for "no streamed audio": the aid listens through its own microphones.
        /// The app reads them only to hide the TV box controls while no TV box is bonded.
        /// </summary>
        Mic = None,
        ASLSineaudio = None
    }
}
