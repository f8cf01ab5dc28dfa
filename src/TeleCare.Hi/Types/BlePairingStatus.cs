namespace TeleCare.Hi.Types
{
    /// <summary>
    /// Ble Pairing Result
    /// </summary>
    public enum BlePairingStatus
    {
        /// <summary>
        /// Default Value
        /// </summary>
        None,
        /// <summary>
        /// The device is discoveryed, but not yet connected 
        /// </summary>
        Found,
        /// <summary>
        /// The device has been discoveryed and bonded (paired)
        /// </summary>
        Paired,
        /// <summary>
        /// The required device could not be discovered
        /// </summary>
        NoneFound,
        /// <summary>
        /// The pairing attempt was canceled, or the procedure otherwise failed
        /// </summary>
        Failed
    }
}
