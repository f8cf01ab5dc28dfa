namespace GalneNix.Services
{
    /// <summary>
    /// To be implemented for each platform
    /// </summary>
    public interface INotificationPlatformService
    {
        /// <summary>
        /// Clear a notification with a certain ID (if possible)
        /// </summary>
        /// <param name="id">Id of notification</param>
        void ClearNotification(int id);
    }
}
