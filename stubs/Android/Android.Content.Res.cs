// Stand-in for Mono.Android's Android.Content.Res.Resources. There are no res/ files: drawables are not found (null),
// colours are transparent, and the display is a phone's (density 2).
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources Instance = new Resources();

        private readonly DisplayMetrics _displayMetrics = new DisplayMetrics();

        private Resources()
        {
            DefaultTheme = new Theme();
        }

        internal Theme DefaultTheme { get; }

        public DisplayMetrics DisplayMetrics => _displayMetrics;

        public Android.Graphics.Color GetColor(int id) => default(Android.Graphics.Color);

        public Android.Graphics.Color GetColor(int id, Theme theme) => default(Android.Graphics.Color);

        public Drawable GetDrawable(int id) => null;

        public Drawable GetDrawable(int id, Theme theme) => null;

        public sealed class Theme : Java.Lang.Object
        {
            internal Theme()
            {
            }
        }
    }
}
