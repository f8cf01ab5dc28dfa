/*
 * Bindable object carrying a title and text as plain auto-properties without change notification.
 */
using System;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class CleaningTipWidgetViewModel : BindableObject
    {
        public String Title { get; set; }
        public String Text { get; set; }
    }
}
