/*
 * Holds the Xamarin.Forms colors from before and after a color change.
 */
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class ColorChangedEventArgs
    {
        public Color OldColor { get; set; }

        public Color NewColor { get; set; }
    }
}
