// Stand-in for the video SDK's Android remote media (FM.IceLink.Android.RemoteMedia): the core RemoteMedia
// (id, tracks, mute flags) plus the view the remote peer's video plays in, a plain view. Nothing is played.
// (Its simple name is also the core type's: GlobalAliases.cs makes RemoteMedia mean this one in the Android head.)
using Android.Content;
using Android.Views;

namespace FM.IceLink.Android
{
    public class RemoteMedia : FM.IceLink.RemoteMedia
    {
        public RemoteMedia(Context context, bool disableAudio, bool disableVideo, AecContext aecContext)
            : base(disableAudio, disableVideo)
        {
            // Media with video disabled play no video, so have no view.
            View = disableVideo ? null : new MediaView(context, "remote " + Id);
        }

        /// <summary>The remote video's view, or null when the media has no video.</summary>
        public View View { get; private set; }
    }
}
