namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Predefined commands
    /// </summary>
    public enum EnumCommand
    {
        /// <summary>
        /// Volume command. Either catagory of command or command itself
        /// </summary>
        Volume,

        /// <summary>
        /// Sound balance command.
        /// </summary>
        SoundBalance,

        /// <summary>
        /// Program change command case.
        /// </summary>
        Program,

        /// <summary>
        /// Tinitus command.
        /// </summary>
        Tinitus,

        /// <summary>
        /// Intelli zoom command.
        /// </summary>
        IntelliZoom,

        /// <summary>
        /// Single net fitting command.
        /// </summary>
        Slnf,
        /// <summary>
        /// Receiver mute command.
        /// </summary>
        RecMute,
        /// <summary>
        /// Microphone mute command.
        /// </summary>
        MicMute,

        /// <summary>
        /// Stand-by command.
        /// </summary>
        StandBy,
        /// <summary>
        /// The members have implicit values, so reordering them changes every later number.
        /// </summary>
        AcousticPairing,

        /// <summary>
        /// Enables the system sounds.
        /// </summary>
        EnableSystemSounds,

        /// <summary>
        /// Plays the system sound.
        /// </summary>
        PlaySystemSounds,
        /// <summary>
        /// Has no description. It pairs with PowerManagementBlock.LowBatteryInterval, which is a
        /// 2-bit field.
        /// </summary>
        LowBatteryInterval,

        /// <summary>
        /// Refers to TeleAudiology settings.
        /// AAD - Acceleration Axis Definition
        /// </summary>
        Aad,

        /// <summary>
        /// Switch between discovery and stream mode. 
        /// writing '2' enables stream mode
        /// writing '1' enables discovery mode
        /// default mode is discovery mode
        /// reading will answer current mode value
        /// </summary>
        RfOpMode,

        /// <summary>
        /// Config File.
        /// </summary>
        ConfigFile,

        /// <summary>
        /// Fit better for hearing information.
        /// </summary>
        Fb4H,
        /// <summary>
        /// The last three members have no description.
        /// </summary>
        BondedDeviceAccess,
        TvBoxStream,
        TvBoxVolume,

        /// <summary>
        /// Streaming (OBLE) volume with its mute state.
        /// </summary>
        ObleVolume,

        /// <summary>
        /// Gains of the four equalizer bands.
        /// </summary>
        FourBandEqualizer,

        /// <summary>
        /// Switches Nele on (1) or off (0).
        /// </summary>
        Nele,

        /// <summary>
        /// Keeps the aids' radio on for a session; the value is the session time-out code.
        /// </summary>
        RfKeepAlive
    }
}
