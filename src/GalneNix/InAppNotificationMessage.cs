/*
 * Message carrying optional notification arguments; Args may be null and is set only by this class
 * or a subclass.
 */
using GalneNix.Enums;
using GalneNix.Models;

namespace GalneNix
{
    public class InAppNotificationMessage
    {
        public ShowNotificationArgs? Args { get; protected set; }

        public InAppNotificationMessage(ShowNotificationArgs? args)
        {
            Args = args;
        }
    }
}
