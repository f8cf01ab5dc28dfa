/*
 * Finds the current day's index in a list of day names for a culture, and the day difference from
 * a base date.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GalneNix.Services
{
    public interface IDateTimeService
    {
        int GetCurrentDayOfWeekIndex(IList<string> dayList, CultureInfo cultureInfoPhone);

        int GetDayDifference(System.DateTime baseDate);
    }
}
