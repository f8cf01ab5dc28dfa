using GalneNix.Droid.Widgets;
using GalneNix.Views;
using GalneNix.Widgets;
using Xamarin.Forms;

// The Forms elements the Android head draws itself: each renderer with the element its casts name. The Forms platform
// registers these when Forms.Init runs. MasterContentPageRenderer names no element of the app and stays unregistered.
[assembly: ExportRenderer(typeof(WebCodeEntry), typeof(WebCodeEntryRenderer))]
[assembly: ExportRenderer(typeof(RoundedEntry), typeof(RoundedEntryRenderer))]
[assembly: ExportRenderer(typeof(ColoredProgressBar), typeof(ColoredProgressBarRenderer))]
[assembly: ExportRenderer(typeof(CircularImage), typeof(CircularImageRenderer))]
[assembly: ExportRenderer(typeof(TintImage), typeof(TintImageRenderer))]
[assembly: ExportRenderer(typeof(RoundedStackLayout), typeof(RoundedStackLayoutRenderer))]
[assembly: ExportRenderer(typeof(VideoPage), typeof(VideoPageRenderer))]
[assembly: ExportRenderer(typeof(DiscoveredHiPage), typeof(DiscoveredHiPageRenderer))]
[assembly: ExportRenderer(typeof(PairingProcessPage), typeof(PairingProcessPageRenderer))]
[assembly: ExportCell(typeof(MessageViewCell), typeof(MessageViewRenderer))]
[assembly: ExportRenderer(typeof(Telecare.VideoCall.VideoCallPage), typeof(VideoCallPageRenderer))]
