/*
 * Holds a video URL and the view that opened it, exposes that view's navigation, and relays
 * playback progress to OnVideoWatched subscribers as position and length in milliseconds.
 */
using Xamarin.Forms;

namespace GalneNix.Views
{
    public class VideoPage : ContentPage
    {
        private readonly View _callerPage;

        public string VideoUrl { get; private set; }

        public event System.EventHandler<VideoWatchedEventArgs> OnVideoWatched;

        public INavigation CallerNavigation
        {
            // Read from the caller view on each access, so a null caller view makes this throw.
            get { return _callerPage.Navigation; }
        }

        public VideoPage(string videoUrl, View callerPage)
        {
            _callerPage = callerPage;
            VideoUrl = videoUrl;
        }

        /// <summary>
        /// Raises the event only when it has subscribers; e.g. 30000 and 120000 report 30 s watched
        /// of a two-minute video.
        /// </summary>
        public void SetLastPosition(int positionInMilliseconds, int lengthInMilliseconds)
        {
            if (OnVideoWatched != null)
            {
                OnVideoWatched(this, new VideoWatchedEventArgs
                {
                    LastPositionInMilliseconds = positionInMilliseconds,
                    TotalLengthInMilliseconds = lengthInMilliseconds
                });
            }
        }
    }

    public class VideoWatchedEventArgs
    {
        public int LastPositionInMilliseconds { get; set; }

        public int TotalLengthInMilliseconds { get; set; }
    }
}
