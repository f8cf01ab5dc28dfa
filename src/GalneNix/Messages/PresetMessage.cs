/*
 * Empty message type; only its type carries meaning to receivers.
 */
namespace GalneNix.Messages
{
    public class PresetMessage
    {
        public PresetMessage()
        {
        }
    }
}
