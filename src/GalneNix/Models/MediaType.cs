/*
 * Media kinds: video or image; zero is Video, with no None value.
 */
namespace GalneNix.Models
{
    public enum MediaType
    {
        Video,
        Image
    }
}
