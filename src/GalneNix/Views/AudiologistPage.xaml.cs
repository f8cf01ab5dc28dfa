using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudiologistPage : ContentPage
    {
        /// <summary>
        /// The hearing-care professional (AudiologistViewModel): call, chat, route, shop details,
        /// opening hours and the shop video, whose viewing is reported back to the view model.
        /// Appearing is forwarded to it.
        /// </summary>
        public AudiologistPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);

            ShopVideoView.WhenVideoWatched = video =>
            {
                (BindingContext as AudiologistViewModel)?.TrackWatchedVideo(video);
            };
        }
    }
}
