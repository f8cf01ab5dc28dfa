/*
 * Message type with a shared text key, MessageText, and an optional Exception; the parameterless
 * constructor leaves Exception null.
 */
using System;

namespace GalneNix.Messages
{
    public class AppDataUpdatedMessage
    {
        public static string MessageText = "AppDataUpdate";

        public AppDataUpdatedMessage()
        {
            
        }

        public AppDataUpdatedMessage(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; set; }
    }
}
