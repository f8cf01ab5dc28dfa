namespace ARC.Core
{
    /// <summary>
    /// Plays a tone through the phone's speaker: 16-bit mono PCM at ToneGenerationParameters.Instance.SampleRate.
    /// The platform supplies it (ARC.Droid.Player on Android).
    /// </summary>
    public interface IPlayer
    {
        void PlayTone(byte[] tone);
    }
}
