namespace GalneNix.Services
{
    using System;

    /// <summary>
    /// To be implemented for each platform
    /// </summary>
    public interface ISatisfactionNotificationPlatformService
    {
        /// <summary>
        /// Schedule a recurring notification
        /// </summary>
        /// <param name="triggerOn">The date to show the recurring notification</param>
        /// <param name="daysInterval">The interval, in days. Set to 0 for no repetition.</param>
        /// <param name="repeatCount">The repeat count, set to 0 to rest the count</param>
        /// <param name="body">Body of notification</param>
        void ScheduleNotification(DateTime triggerOn, int daysInterval, int repeatCount, string body);

        /// <summary>
        /// Schedules a single notification under an id, so it can be told apart from recurring
        /// ones.
        /// </summary>
        void ScheduleNotificationOnDate(DateTime triggerOn, string body, int notificationId);

        /// <summary>
        /// Clears scheduled notifications; the repeat count identifies which of the recurring
        /// notifications to clear.
        /// </summary>
        void ClearNotifications(int repeatCount);
    }
}
