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
