/*
 * Date helpers that match today's localized weekday name against a list and count whole days since
 * a date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GalneNix.Services.Interfaces;

namespace GalneNix.Services
{
    public class DateTimeService : IDateTimeService
    {
        public int GetCurrentDayOfWeekIndex(IList<string> dayList, CultureInfo cultureInfoPhone)
        {
            var dayString = cultureInfoPhone.DateTimeFormat.GetDayName(DateTime.Now.DayOfWeek);
            for (var dayIndex = 0; dayIndex < dayList.Count; dayIndex++)
            {
                // Case-insensitive prefix match: an entry "Mon" matches "Monday" and gives its
                // index. With no match the method returns -1.
                if (dayString.ToLower().StartsWith(dayList[dayIndex].ToLower()))
                {
                    return dayIndex;
                }
            }
            return -1;
        }

        public int GetDayDifference(DateTime baseDate)
        {
            var now = DateTime.Now;
            // TotalDays is truncated toward zero, so 1.9 days gives 1 and a future baseDate gives
            // a negative count.
            return (int)(now - baseDate).TotalDays;
        }
    }
}
