namespace Foundation.Core.BusinessLayer.Commands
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
        UnMute,
        /// <summary>
        /// The volume changes without touching the mute state.
        /// </summary>
        MuteOff,
        Unmute = UnMute
    }

}
