namespace GalneNix.Models
{
    /// <summary>
    /// Use this instance to signal the prefitting module that this user doesn't have a hearing device in use
    /// </summary>
    public class NoneHearingDeviceInfo : HearingDeviceInfo
    {
        /// <summary>
        /// Empty manufacturer and model mark a user with no hearing device; callers tell this apart
        /// by type rather than by the strings.
        /// </summary>
        public NoneHearingDeviceInfo() : base(string.Empty, string.Empty)
        {
        }
    }
}
