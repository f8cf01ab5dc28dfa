using System.Collections.Generic;

namespace GalneNix.Models
{
    /// <summary>
    /// A notification the platform shows locally, as if it came as a push of PushType with the
    /// given payload.
    /// </summary>
    public class ShowLocalNotificationArgs
    {
        public string Identifier { get; set; }

        public string Title { get; set; }

        public string BodyText { get; set; }

        public string PushType { get; set; }

        public int TimeInSecondsUntilNotificationIsShown { get; set; }

        public int BadgeCount { get; set; }

        public bool IsRepeating { get; set; }

        public IDictionary<string, string> Payload { get; set; }
    }
}
