using System.Collections.Generic;
using Newtonsoft.Json;

namespace GalneNix.Models
{
    /// <summary>
    /// A lesson as it is kept offline (lessonOfflineDataCollection.json). The pages of its pager
    /// contents are stored beside it by content position, because a stored content comes back as
    /// a plain Content.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class LessonData
    {
        [JsonProperty("lesson")]
        public Lesson Lesson { get; set; }

        [JsonProperty("pagerItems")]
        public Dictionary<int, Backend.ContentPagerItem> PagerItems { get; set; }

        public static LessonData FromLesson(Lesson lesson)
        {
            var lessonData = new LessonData
            {
                Lesson = lesson,
                PagerItems = new Dictionary<int, Backend.ContentPagerItem>()
            };

            if (lesson == null || lesson.Contents == null)
            {
                return lessonData;
            }

            for (var i = 0; i < lesson.Contents.Count; i++)
            {
                var pagerContent = lesson.Contents[i] as PagerContent;
                if (pagerContent != null && pagerContent.PagerItem != null)
                {
                    lessonData.PagerItems[i] = pagerContent.PagerItem;
                }
            }

            return lessonData;
        }

        /// <summary>
        /// Pager contents get their pages back; a pager whose pages were not fetched stays a pager
        /// content without pages.
        /// </summary>
        public Lesson ToLesson()
        {
            if (Lesson == null || Lesson.Contents == null)
            {
                return Lesson;
            }

            for (var i = 0; i < Lesson.Contents.Count; i++)
            {
                var content = Lesson.Contents[i];
                if (content == null || content is PagerContent || content.Type != ContentType.Pager)
                {
                    continue;
                }

                Backend.ContentPagerItem pagerItem = null;
                if (PagerItems != null)
                {
                    PagerItems.TryGetValue(i, out pagerItem);
                }
                Lesson.Contents[i] = PagerContent.NewInstance(content, pagerItem);
            }

            return Lesson;
        }
    }
}
