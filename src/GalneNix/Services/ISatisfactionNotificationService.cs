namespace GalneNix.Services
{
    using System.Threading.Tasks;

    /// <summary>
    /// Satisfaction notification service
    /// </summary>
    public interface ISatisfactionNotificationService
    {
        /// <summary>
        /// Gets the hour / time of day that the satisfaction question should be triggered.
        /// </summary>
        int TriggerHour { get; }

        /// <summary>
        /// Schedules the notification to be shown by the OS
        /// </summary>
        Task ScheduleNextNotificationAsync();

        /// <summary>
        /// Should show satisfaction notification
        /// </summary>
        Task<bool> ShouldAskForSatisfaction();
    }
}
