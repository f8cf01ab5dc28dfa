namespace GalneNix.Services
{
    using Models;

    /// <summary>
    /// Manages phone calls.
    /// </summary>
    public interface IPhoneCallService
    {
        /// <summary>
        /// Calls the given phone number.
        /// </summary>
        /// <param name="phoneNumber">The phone number.</param>
        /// <returns>
        /// The result of the phone call request
        /// Notice: Non-supporting devices or emulators return always null!
        /// Notice: Not all android devices return the call result (seems to be depennt on manufacturer. ie, htc dont; samsung do).
        /// </returns>
        PhoneCallResult LaunchDialer(string phoneNumber);
    }
}
