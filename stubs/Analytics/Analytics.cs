// Stand-in for Microsoft AppCenter Analytics (Microsoft.AppCenter.Analytics.Analytics.TrackEvent).
// Nothing is sent anywhere: each event is printed to standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Prints the event name and its properties, e.g. "[AppCenter] Event name {Key=Value}".</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var text = "[AppCenter] Event " + name;
            if (properties != null && properties.Count > 0)
                text += " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            Console.WriteLine(text);
        }
    }
}
