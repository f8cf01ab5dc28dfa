/*
 * One opening-hours record read from JSON: weekday, open and close times as text, and a comment,
 * with typed weekday and time values derived on each read. Its comparison places records of the
 * same weekday next to each other, which OpeningHoursHelper needs for grouping.
 */
using Telravio.Core.Logging;
namespace GalneNix.Models
{
    using Telravio.Core.Utils;

    using Newtonsoft.Json;

    using System;

    [JsonObject(MemberSerialization.OptIn)]
    public class OpeningHour : BaseModel,IComparable<OpeningHour>
    {
        [JsonProperty("dayOfWeek")]
        public string DayOfWeekText { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }

        [JsonProperty("openTime")]
        public string OpenTime { get; set; }

        [JsonProperty("closeTime")]
        public string CloseTime { get; set; }

        /// <summary>
        /// Both times are parsed from the text on every read rather than stored, so a change to
        /// OpenTime or CloseTime shows at once.
        /// </summary>
        public DateTime? OpenDate { get { return DateUtils.ParseDate(OpenTime); } }

        public DateTime? CloseDate { get { return DateUtils.ParseDate(CloseTime); } }

        public DayOfWeek? DayOfWeek
        {
            get
            {
                if (DayOfWeekText == null)
                {
                    return null;
                }
                // Parsing ignores case, so monday and MONDAY both map to DayOfWeek.Monday; text
                // that names no weekday makes Enum.Parse throw an ArgumentException.
                var result = Enum.Parse(typeof(DayOfWeek), DayOfWeekText, true);
                if(result != null && result.GetType() == typeof(DayOfWeek))
                {
                    return (DayOfWeek) result;
                }
                return null;
            }
        }

        public int CompareTo(OpeningHour other)
        {
            // Sorts by weekday first and then by opening time. Entries lacking a weekday or an
            // opening time sort after those that have one.
            if (DayOfWeek != null && other.DayOfWeek != null)
            {
                // Compares the enum's integer values, so Sunday (0) sorts before Monday (1).
                int result = ((int)DayOfWeek).CompareTo((int)other.DayOfWeek);

                if (result != 0)
                {
                    return result;
                }
            }
            else if (DayOfWeek != null || other.DayOfWeek != null)
            {
                return DayOfWeek != null ? -1 : 1;
            }
            if (OpenDate != null && other.OpenDate != null)
            {
                return OpenDate.Value.CompareTo(other.OpenDate.Value);
            }
            else
            {
                // Two records without an opening time compare equal here, because both nullable
                // values are null.
                return OpenDate == other.OpenDate ? 0 : (OpenDate != null ? -1 : 1);
            }
        }

    }
}
