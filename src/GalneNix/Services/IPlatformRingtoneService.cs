namespace GalneNix.Services
{
    /// <summary>
    /// The PlatformRingtoneService interface
    /// </summary>
    public interface IPlatformRingtoneService
    {
        /// <summary>
        /// Play ringtone associated specifically for the platform
        /// </summary>
        void PlayRingtone();

        /// <summary>
        /// Stop playing ringtone for the platform
        /// </summary>
        void StopRingtone();
    }
}
