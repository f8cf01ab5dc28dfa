/*
 * Carries no data; only its type tells receivers which event occurred.
 */
namespace GalneNix.Messages
{
    public class AppDataUpdateRequestMessage
    {
        public AppDataUpdateRequestMessage()
        {
            
        }
    }
}
