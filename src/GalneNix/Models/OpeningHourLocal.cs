/*
 * One weekday's opening hours for display, holding its entries and joining their texts.
 */
namespace GalneNix.Models
{
    using System;
    using System.Collections.Generic;

    public class OpeningHourLocal : BaseModel
    {
        public DayOfWeek Day { get; set; }

        public List<OpeningHourEntry> Entries { get; set; }

        public OpeningHourLocal()
        {
            // Starts with an empty list, so Text and adding entries work without a null check.
            Entries = new List<OpeningHourEntry>();
        }

        public string Text
        {
            get
            {
                string result = string.Empty;

                // Joins entries with newlines and adds none after the last: two entries give
                // "a\nb", and an empty list gives an empty string.
                for (int i = 0; i < Entries.Count; i++)
                {
                    OpeningHourEntry entry = Entries[i];
                    result += entry.Text;

                    if(i < Entries.Count-1)
                    {
                        result += "\n";
                    }
                }

                return result;
            }
        }
    }
}
