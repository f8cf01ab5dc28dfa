/*
 * Video call page whose control template comes from the app's NotificationTemplate resource.
 */
using Telecare.VideoCall;
using Xamarin.Forms;

namespace GalneNix
{
    public class ActiveCallPage : VideoCallPage
    {
        public ActiveCallPage() : base()
        {
            ControlTemplate = (ControlTemplate)App.Instance.Resources["NotificationTemplate"];
        }

       
    }
}
