namespace BluetoothLE.Core.BusinessLayer.BondedDevices
{
    /// <summary>
    /// Backed by a byte so it fits the one-byte type field. None is 0 and codes run from 1 to 6.
    /// </summary>
    public enum EnumBondedDeviceType : byte
    {
        None = 0x00,

        /// <summary>
        /// HI device
        /// </summary>
        HI = 0x01,

        /// <summary>
        /// Remote Control
        /// </summary>
        RemoteControl = 0x02,

        /// <summary>
        /// TvBox
        /// </summary>
        TVBox = 0x03,

        /// <summary>
        /// SurroundMike - also termed as Microphone
        /// </summary>
        Microphone = 0x04,

        /// <summary>
        /// Remote microphone
        /// </summary>
        AudioClip = 0x05,

        /// <summary>
        /// HI fitting dongle
        /// </summary>
        FittingDongle = 0x06

    }
}
