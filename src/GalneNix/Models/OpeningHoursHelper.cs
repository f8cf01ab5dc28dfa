/*
 * Turns a list of opening-hour records into one display object per weekday, with times formatted
 * for the given culture.
 */
namespace GalneNix.Models
{
    using Telravio.Core.Logging;
    using GalneNix.Extensions;

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    class OpeningHoursHelper
    {
        public static List<OpeningHourLocal> ConvertEntries(List<OpeningHour> hours, CultureInfo culture)
        {
            try
            {
                var result = new List<OpeningHourLocal>();

                //Abort if there are no hours
                if (hours == null || !hours.Any())
                {
                    return result;
                }

                // Sorts the caller's list in place; the sort puts records of the same weekday next
                // to each other, which the grouping loop below depends on.
                hours.Sort();

                var currentDayOfWeek = hours[0].DayOfWeek;
                // Each group's Id is its position in the result, starting at 0.
                var currentOpeningHour = new OpeningHourLocal() { Day = currentDayOfWeek.Value, Id = result.Count };

                for (int i = 0; i < hours.Count; i++)
                {
                    var hour = hours[i];

                    // A new group starts whenever the weekday changes; for example, Mon, Mon, Tue
                    // yields two groups with two entries and one entry.
                    if (currentDayOfWeek != hour.DayOfWeek)
                    {
                        result.Add(currentOpeningHour);

                        currentDayOfWeek = hour.DayOfWeek;
                        currentOpeningHour = new OpeningHourLocal() { Day = currentDayOfWeek.Value, Id = result.Count };
                    }

                    // A missing open or close time is shown as the literal text empty.
                    currentOpeningHour.Entries.Add(new OpeningHourEntry()
                    {
                        Open = hour.OpenDate?.ToShortTimePatternUsingCultureInfo(culture) ?? "empty",
                        Close = hour.CloseDate?.ToShortTimePatternUsingCultureInfo(culture) ?? "empty",
                        Comment = hour.Comment
                    });
                }

                // The loop never adds the last group, so it is added here.
                result.Add(currentOpeningHour);

                return result;
            }
            catch (Exception e)
            {
                // Any failure, such as a record without a weekday making .Value throw, is logged
                // and yields an empty list instead of a partial one.
                Log.Exception(e);
                return new List<OpeningHourLocal>();
            }
        }
    }
}
