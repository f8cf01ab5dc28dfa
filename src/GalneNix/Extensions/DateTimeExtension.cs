/*
 * Formats a time with the short time pattern of a given culture, logging any failure and returning
 * an empty string instead of throwing.
 */
using System;
using System.Globalization;
using Telravio.Core.Logging;

namespace GalneNix.Extensions
{
    public static class DateTimeExtension
    {
        public static string ToShortTimePatternUsingCultureInfo(this DateTime date, CultureInfo cultureInfo)
        {
            try
            {
                return date.ToString(cultureInfo.DateTimeFormat.ShortTimePattern);
            }
            catch (FormatException ex)
            {
                Log.Exception(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Log.Exception(ex);
            }
            catch (Exception ex)
            {
                // A null cultureInfo raises NullReferenceException, which lands here, is logged
                // and also yields an empty string.
                Log.Exception(ex);
            }
            return "";
        }
    }
}
