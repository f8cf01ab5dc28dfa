/*
 * Bare View subclass that declares no properties, events or drawing of its own.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class DeviceVolumeSlider : View
    {
        public DeviceVolumeSlider()
        {
        }
    }
}
