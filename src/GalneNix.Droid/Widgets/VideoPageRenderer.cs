/*
 * Plays a video from the page's URL in full screen inside a Xamarin.Forms page, with a media
 * controller and free rotation. On first attach it hides the status bar, inflates a layout holding
 * a CustomVideoView, starts playback and hooks the page's appearing and disappearing events.
 * Disappearing restores portrait mode and the status bar, hands the current position and duration
 * to the page, and stops playback. Completion acts like pressing back, and Dispose unhooks the
 * page events.
 */
using System;
using Android.Content.PM;
using Android.Media;
using Android.Widget;
using GalneNix.Droid.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using VideoPage = GalneNix.Views.VideoPage;

namespace GalneNix.Droid.Widgets
{
    public class VideoPageRenderer : PageRenderer, MediaPlayer.IOnCompletionListener, MediaPlayer.IOnErrorListener
    {
        /// <summary>
        /// Set by the first playback error, so later errors are reported as handled.
        /// </summary>
        private bool _shownErrorAlready;
        private Android.Views.View _view;
        private CustomVideoView _videoView;

        private Android.App.Activity Activity
        {
            get { return this.Context as Android.App.Activity; }
        }

        private VideoPage Page
        {
            get { return Element as VideoPage; }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // Setup runs once, when the renderer first gets a page.
            if (e.OldElement != null || this.Element == null)
            {
                return;
            }
               
            try
            {
                this.HideStatusBar();
                Activity.RequestedOrientation = ScreenOrientation.Unspecified;

                this.SetupPlayer();
                   
                Page.Disappearing += PageOnDisappearing;
                Page.Appearing += PageOnAppearing;
            }
            catch (Exception e2)
            {
                // Printed and rethrown, so the failure still reaches the caller.
                System.Console.WriteLine(e2);
                throw;
            }
       
        }


        private void HideStatusBar()
        {
            Activity.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
            Activity.Window.ClearFlags(Android.Views.WindowManagerFlags.ForceNotFullscreen);
        }

        private void SetupPlayer()
        {
            // The layout is inflated with this renderer as parent but attached through AddView,
            // and OnLayout sizes it by hand.
            _view = Activity.LayoutInflater.Inflate(Resource.Layout.VideoViewLayout, this, false);
            AddView(_view);
            _videoView = _view.FindViewById<CustomVideoView>(Resource.Id.videoView);
            _videoView.SetOnCompletionListener(this);
            _videoView.SetOnErrorListener(this);

            var mediaController = new MediaController(this.Context);
            mediaController.SetAnchorView(_videoView);
            _videoView.SetMediaController(mediaController);

            var videoUri = Android.Net.Uri.Parse(Page.VideoUrl);
            _videoView.SetVideoURI(videoUri);
            _videoView.Start();
        }

        private void PageOnAppearing(object sender, EventArgs eventArgs)
        {
            // Appearing again re-hides the status bar, since disappearing cleared full-screen
            // mode.
            this.HideStatusBar();
        }

        private void PageOnDisappearing(object sender, EventArgs eventArgs)
        {
            Activity.RequestedOrientation = ScreenOrientation.Portrait;
            Activity.Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);

            // Position and duration are read before playback stops and are passed to the page.
            Page.SetLastPosition(_videoView.CurrentPosition, _videoView.Duration);
            _videoView.StopPlayback();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            if (_view != null)
            {
                // The child view is measured to exactly the renderer's size and placed at its
                // origin, so the video fills the page; for example, bounds from 0,0 to 1080,1920
                // give a 1080 by 1920 child.
                var msw = Android.Views.View.MeasureSpec.MakeMeasureSpec(r - l, Android.Views.MeasureSpecMode.Exactly);
                var msh = Android.Views.View.MeasureSpec.MakeMeasureSpec(b - t, Android.Views.MeasureSpecMode.Exactly);

                _view.Measure(msw, msh);
                _view.Layout(0, 0, r - l, b - t);
            }
        }

        protected override void Dispose(bool disposing)
        {
            _shownErrorAlready = false;
            if (this.Page != null)
            {
                this.Page.Disappearing -= this.PageOnDisappearing;
                this.Page.Appearing -= this.PageOnAppearing;
            }
            base.Dispose(disposing);
        }

        public void OnCompletion(MediaPlayer mp)
        {
            // Finishing the video behaves like pressing back.
            this.Activity.OnBackPressed();
        }

        public bool OnError(MediaPlayer mp, MediaError what, int extra)
        {
            // Returns false for the first error and true for later ones. For MediaPlayer, false
            // leaves an error unhandled so the default handling runs, while true marks it as
            // handled.
            var shownError = _shownErrorAlready;
            _shownErrorAlready = true;

            return shownError;
        }
    }
}
