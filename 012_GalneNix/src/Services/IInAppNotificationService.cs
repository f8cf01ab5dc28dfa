namespace GalneNix.Services
{
    /// <summary>
    /// Screens read this when they appear. Null means there is no lasting notification to show.
    /// </summary>
    public interface IInAppNotificationService
    {
        Models.ShowNotificationArgs? PersistentNotification { get; }
    }
}
