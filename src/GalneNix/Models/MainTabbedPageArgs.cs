/*
 * Immutable arguments for the main tabbed page, telling it whether the journey is deactivated and
 * whether the user is in prefitting.
 */
namespace GalneNix.Models
{
    public struct MainTabbedPageArgs
    {
        public bool JourneyDeactived
        {
            get;
            private set;
        }

        public bool IsPrefitting
        {
            get;
            private set;
        }

        public MainTabbedPageArgs(bool journeyDeactived, bool isPrefitting) : this()
        {
            this.JourneyDeactived = journeyDeactived;
            this.IsPrefitting = isPrefitting;
        }
    }
}
