/*
 * One open-to-close span for display, shown as the two times joined by a dash, with the comment on
 * a following line when present.
 */
namespace GalneNix.Models
{
    public class OpeningHourEntry
    {
        public string Open { get; set; }

        public string Close { get; set; }

        public string Comment { get; set; }

        public string Text
        {
            get
            {
                // A missing time becomes an empty string, so a null Open with Close 18:00 gives "
                // - 18:00".
                string result = (Open ?? string.Empty) + " - " + (Close ?? string.Empty);
                if (!string.IsNullOrEmpty(Comment))
                {
                    result += "\n" + Comment;
                }
                return result;
            }
        }
    }
}
