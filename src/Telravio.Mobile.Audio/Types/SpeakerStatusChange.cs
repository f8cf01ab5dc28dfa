namespace Telravio.Mobile.Audio.Types
{
    /// <summary>
    /// Kinds of change a speaker status reports; None is the default value.
    /// </summary>
    public enum SpeakerStatusChange
    {
        None,
        Volume,
        HeadphonePluggedIn,
        HeadphonePluggedOut
    }
}
