/*
 * Builds a tracking string from watched videos: each video becomes pipe-separated fields, and the
 * distinct entries are joined with tildes.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalneNix.Messages
{
    public class WatchedVideo
    {
        public int VideoId { get; set; }
        public string VideoTitle { get; set; }
        public int LengthWatched { get; set; }
        public int LengthTotal { get; set; }

        public string ToTrackingString()
        {
            // A VideoId of 0 gives an empty first field, and total length comes before watched
            // length, e.g. id 7, title "A", total 120, watched 30 gives "7|A|120|30".
            return $"{(VideoId == 0 ? "" : VideoId.ToString())}|{VideoTitle}|{LengthTotal}|{LengthWatched}";
        }

        public static string GenerateTrackingDataString(List<WatchedVideo> videos)
        {
            // The set keeps one copy of identical strings, so duplicate videos appear once; an
            // empty list yields an empty string.
            var watchedVideoStrings = new HashSet<string>();

            foreach (var video in videos)
            {
                watchedVideoStrings.Add(video.ToTrackingString());
            }

            return string.Join("~", watchedVideoStrings);
        }
    }
}
