using TeleCare.VideoCall;
using Telecare.VideoCall;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace GalneNix.Droid.Widgets
{
    /// <summary>
    /// The call page on Android (Telecare.VideoCall's VideoCallPage, GalneNix's ActiveCallPage), which the lost video-call library of the
    /// head drew: it hands the call's container view to the video component (IcelinkVideoComponent.SetCurrentVideoContainerView, where
    /// the local and remote media are laid out and the joined call's media start), and fills the page's public
    /// controls: mute, camera and hang-up, each reaching the component.
    /// </summary>
    public class VideoCallPageRenderer : PageRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            var page = e.NewElement as VideoCallPage;
            if (e.OldElement != null || page == null)
            {
                return;
            }

            var component = GalneNix.App.Locator.Resolve<IVideoCallComponent>();
            var platform = (IVideoCallPlatformSpecifics)component;
            var container = new Android.Widget.RelativeLayout(Context);
            AddView(container);
            platform.SetCurrentVideoContainerView(Context, container);

            page.muteButton = new Button { Text = platform.AudioMuted ? "Unmute" : "Mute" };
            page.muteButton.Clicked += (sender, args) =>
            {
                if (platform.AudioMuted) platform.UnMuteAudio(); else platform.MuteAudio();
                page.muteButton.Text = platform.AudioMuted ? "Unmute" : "Mute";
            };
            page.muteVideo = new Button { Text = platform.VideoMuted ? "Camera on" : "Camera off" };
            page.muteVideo.Clicked += (sender, args) =>
            {
                if (platform.VideoMuted) platform.ActivateVideo(); else platform.DeactivateVideo();
                page.muteVideo.Text = platform.VideoMuted ? "Camera on" : "Camera off";
            };
            page.disconnectButton = new Button { Text = "Hang up" };
            page.disconnectButton.Clicked += (sender, args) => component.ProcessEndCallByUser();

            page.Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { page.muteButton, page.muteVideo, page.disconnectButton }
            };
        }
    }
}
