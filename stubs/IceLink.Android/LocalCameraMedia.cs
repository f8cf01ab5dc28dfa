// Stand-in for the video SDK's Android camera and microphone media (FM.IceLink.Android.LocalCameraMedia): the
// core LocalMedia (tracks, mute flags, Start/Stop futures) plus the camera preview view. There is no camera or
// microphone: Start "starts" capture at once and resolves its future, Stop likewise; the preview is a plain view.
using Android.Content;
using Android.Views;

namespace FM.IceLink.Android
{
    public class LocalCameraMedia : LocalMedia
    {
        private readonly View _view;

        public LocalCameraMedia(Context context, bool disableAudio, bool disableVideo, AecContext aecContext)
            : base(disableAudio, disableVideo)
        {
            // Media with video disabled have no camera, so no preview.
            _view = disableVideo ? null : new MediaView(context, "local camera");
        }

        /// <summary>The camera preview, or null when the media has no video.</summary>
        public View GetView()
        {
            return _view;
        }
    }
}
