using Foundation.Core.BusinessLayer.Configuration;

namespace Foundation.Core.BusinessLayer.Commands
{
    /// <summary>
    /// A command for a hearing aid: its id, the classifier of the feature it drives and the side it goes to.
    /// </summary>
    public interface ICommand
    {
        byte CommandId { get; set; }
        EnumCommandClassifier Classifier { get; set; }
        EnumEarSide HiSide { get; set; }
    }

    /// <summary>
    /// The first byte of a command frame; the same values as TeleCare.Hi.Core.Types.EnumCommandClassifier.
    /// </summary>
    public enum EnumCommandClassifier : byte
    {
        VolumeControl = 1,
        SoundBalance = 2,
        ProgramChange = 3,
        TinitusMasker = 4,
        IntelliZoom = 5,
        Slnf = 7,
        RecMute = 11,
        MicMute = 11,
        StandBy = 12,
        TvBoxStream = 20,
        Aad = 25,
        Arc = 28,
        SystemSounds = 29,
        LowBatteryInterval = 32,
        RfOpMode = 39,
        RequestSys = 243,
        AnswerSys = 244,
        RequestStatus = 249,
        AnswerStatus = 250,
        RequestCfg = 251,
        AnswerCfg = 252,
        RequestUct = 253,
        AnswerUct = 254
    }

    public enum EnumFourBandEqualizer
    {
        Band1,
        Band2,
        Band3,
        Band4,
        BAND_1 = Band1,
        BAND_2 = Band2,
        BAND_3 = Band3,
        BAND_4 = Band4,
        EqualizerBand1 = Band1,
        EqualizerBand2 = Band2,
        EqualizerBand3 = Band3,
        EqualizerBand4 = Band4
    }

    public enum EnumObleMuteState
    {
        Unmute,
        Mute,
        MuteOff
    }

    /// <summary>
    /// Trigger bits of a command frame's second byte (they share it with the command id).
    /// </summary>
    public enum EnumTrigger
    {
        NoTrigger = 0,
        None = NoTrigger
    }

    /// <summary>
    /// Acknowledge bits of a command frame's second byte.
    /// </summary>
    public enum EnumAck
    {
        NoAck = 0
    }

    public enum EnumBleOperation
    {
        Read,
        Write,
        Notify,
        Indicate
    }

    /// <summary>
    /// Speech-in-loud-noise focus directions.
    /// </summary>
    public enum EnumSlnfState
    {
        SlnDefaultmicEmulator,
        SLNF_STATE_PHONECALL_FRONT,
        SLNF_STATE_PHONECALL_BACK,
        SLNF_STATE_PHONECALL_LEFT,
        SLNF_STATE_PHONECALL_RIGHT,
        SPEAKER_OFF
    }

    public enum EnumAcousticMuteUnmuteValues
    {
        Unmute = 0,
        Mute = 1
    }
}
