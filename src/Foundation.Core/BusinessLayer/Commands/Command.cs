/*
 * Defines the byte codes that classify device commands and the side (left, right, both) a command
 * targets.
 */
namespace Foundation.Core.BusinessLayer.Commands
{
    public enum EnumCommandClassifier : byte
    {
        VolumeControl = 1,
        SoundBalance = 2,
        ProgramChange = 3,
        TinitusMasker = 4,
        IntelliZoom = 5,
        Slnf = 7,
        /// <summary>
        /// RecMute and MicMute share code 11, so they are the same value; formatting 11 yields only
        /// one of the two names.
        /// </summary>
        RecMute = 11,
        MicMute = 11,
        StandBy = 12,
        Arc = 28,
        SystemSounds = 29,
        LowBatteryInterval = 32,

        /// <summary>
        /// Request codes are paired with answers one higher: 243/244, 249/250, 251/252, 253/254.
        /// </summary>
        RequestSys = 243,
        AnswerSys = 244,

        RequestStatus = 249,
        AnswerStatus = 250,

        RequestCfg = 251,
        AnswerCfg = 252,

        RequestUct = 253,
        AnswerUct = 254,

        Aad = 25,

        RfOpMode = 39,

        TvBoxStream = 20
    }
}

namespace TeleCare.Hi.Core.Types
{
    public enum EnumSide
    {
        None,
        LEFT,
        RIGHT,
        Both
    }
}
