/*
 * Code-behind for a debug page whose content is built only from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views.Debugging
{
    public partial class DebugTriggerPushMessagesPage : ContentPage
    {
        public DebugTriggerPushMessagesPage()
        {
            // Parses this type's XAML at runtime; no compiled XAML is used here.
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof (DebugTriggerPushMessagesPage));
        }
    }
}
