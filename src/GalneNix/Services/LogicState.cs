namespace GalneNix.Services
{
    /// <summary>
    /// Enumerates the states of the application logic.
    /// </summary>
    public enum LogicState
    {
        /// <summary>
        /// Deep links are handled only once the logic reaches ReadyForDeepLinks.
        /// </summary>
        NotReady = 0,

        ReadyForDeepLinks = 1
    }
}
