/*
 * Parses and compares dates, falling back to the fixed en-US culture when the current culture
 * cannot read the text.
 */
using System;
using System.Globalization;
using Telravio.Core.Logging;

namespace Telravio.Core.Utils
{
    public static class DateUtils
    {
        public const string USCultureId = "en-US";
        public const string GerCultureId = "de-DE";

        public static DateTime ParseWithUSCulture(string dateText)
        {
            var cultureInfo = new CultureInfo(USCultureId);
            return DateTime.Parse(dateText, cultureInfo);
        }

        /// <summary>
        /// The current culture is tried first. For null or unreadable text, the en-US parse throws
        /// an exception that is caught here, so the method returns null instead of throwing.
        /// </summary>
        public static DateTime? ParseDate(string dateText)
        {
            DateTime validDateTime;
            try
            {
                if (DateTime.TryParse(dateText, out validDateTime))
                {
                    return validDateTime;
                }

                return ParseWithUSCulture(dateText);
            }
            catch (ArgumentNullException ex)
            {
                Log.Exception(ex);
            }
            catch (FormatException ex)
            {
                Log.Exception(ex);
            }
            return null;
        }

        public static string ConvertToUSDateTime(DateTime dateTime)
        {
            var culture = new CultureInfo(USCultureId);
            return dateTime.ToString(culture);
        }

        public static bool AreEqualInUSCulture(DateTime? dateTime1, DateTime? dateTime2)
        {
            if (!dateTime1.HasValue && !dateTime2.HasValue)
            {
                return true;
            }

            if (!dateTime1.HasValue)
            {
                return false;
            }

            if (!dateTime2.HasValue)
            {
                return false;
            }

            // Only the date part is compared. Times of 08:00 and 23:59 on the same day both format
            // with a 12:00:00 AM time and compare equal, and Kind is ignored.
            var date1AsString = ConvertToUSDateTime(dateTime1.Value.Date);
            var date2AsString = ConvertToUSDateTime(dateTime2.Value.Date);
            return object.Equals(date1AsString, date2AsString);
        }
    }
}
