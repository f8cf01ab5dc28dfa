/*
 * Kinds of content: video, image, text or pager.
 */
namespace GalneNix.Models
{
    public enum ContentType
    {
        Video,
        Image,
        Text,
        Pager
    }
}
