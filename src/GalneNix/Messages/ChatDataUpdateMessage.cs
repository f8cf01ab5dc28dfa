/*
 * Message type carrying one chat text string, plus the shared static text key MessageText.
 */
namespace GalneNix.Messages
{
    public class ChatDataUpdateMessage
    {
        public static string MessageText = "ChatDataUpdate";
        
        public ChatDataUpdateMessage()
        {
            
        }

        public string ChatMessageText { get; set; }

    }
}
