/*
 * Returns the current local time with its UTC offset in the round-trip "o" format, ending in
 * something like +01:00.
 */
using System;

namespace Telravio.Core.Utils
{
    public static class Time
    {
        public static string GetISO8601Time()
        {
            var now = DateTime.Now;
            var utcNow = DateTime.UtcNow;
            var currentTimeZone = new DateTimeOffset(now, TimeZoneInfo.Local.GetUtcOffset(now));
            return currentTimeZone.ToString("o");
        }
    }
}
