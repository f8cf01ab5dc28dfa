/*
 * Message carrying one Journey model; only this class or subclasses can replace it.
 */
namespace GalneNix.Messages
{
    public class JourneyUpdatedMessage
    {
        public Models.Journey Journey { get; protected set; }

        public JourneyUpdatedMessage(Models.Journey journey)
        {
            Journey = journey;
        }
    }
}
