namespace GalneNix.Services
{
    /// <summary>
    /// Enumerates the states of the user interface.
    /// </summary>
    public enum UIState
    {
        /// <summary>
        /// Deep links are handled only once the UI reaches ReadyForDeepLinks.
        /// </summary>
        NotReady = 0,

        ReadyForDeepLinks = 1
    }
}
