/*
 * Tracks actions in the foreground or background, as well as lifecycle events. It can be enabled
 * or disabled and accepts default context data.
 */
namespace GalneNix.Services
{
    using GalneNix.Models.UserTacking;

    public interface IUserTrackingAndFilteringService
    {
        bool IsDisabled { get; }

        void Enable();

        void Disable();

        void Track(TrackableAction toBeTracked);

        void TrackFromBackground(TrackableAction toBeTracked);

        void TrackLifeCycleEvent();

        void AddDefaultContextData(TrackableActionContextData defaultContextData);
    }
}
