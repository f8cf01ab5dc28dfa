using GalneNix.Models.Backend;

namespace GalneNix.Models
{
    /// <summary>
    /// A content of type PAGER together with the pages fetched from its contents link.
    /// </summary>
    public class PagerContent : Content
    {
        /// <summary>
        /// Null when the pages could not be fetched.
        /// </summary>
        public ContentPagerItem PagerItem { get; set; }

        /// <summary>
        /// Copies the content's fields into a new pager content holding the given pages.
        /// </summary>
        public static Content NewInstance(Content content, ContentPagerItem pagerItem)
        {
            return new PagerContent
            {
                Id = content.Id,
                Uri = content.Uri,
                IsFromLocalCache = content.IsFromLocalCache,
                Order = content.Order,
                Text = content.Text,
                Heading = content.Heading,
                Task = content.Task,
                MediaItem = content.MediaItem,
                Url = content.Url,
                ContentsUri = content.ContentsUri,
                TypeText = content.TypeText,
                PagerItem = pagerItem
            };
        }
    }
}
