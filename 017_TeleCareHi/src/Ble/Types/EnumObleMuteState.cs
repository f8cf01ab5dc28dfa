namespace TeleCare.Hi.Ble.Types
{
    /// <summary>
    /// An enumerable type that states if the Hearing Instruments should be in Mute or Unmute state.
    /// </summary>
    public enum EnumObleMuteState
    {
        /// <summary>
        /// To be send to the HI to disable all audio outputs of the HI
        /// </summary>
        Mute,
        /// <summary>
        /// To be send to HI to enable all audio outputs of the HI.
        /// </summary>
        UnMute
    }

}
