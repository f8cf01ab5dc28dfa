/*
 * Tracks an action in three ways: as a normal action, from the background, or as lifecycle data.
 */
namespace GalneNix.Services
{
    using GalneNix.Models.UserTacking;

    /// <summary>
    /// The IUserTrackingService interface.
    /// </summary>
    public interface IUserTrackingService
    {
        void Track(TrackableAction toBeTracked);

        void TrackFromBackground(TrackableAction toBeTracked);

        void TrackLifecycleData(TrackableAction toBeTracked);
    }
}
