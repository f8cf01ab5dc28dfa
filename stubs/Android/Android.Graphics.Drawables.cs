// Stand-in for Mono.Android's Android.Graphics.Drawables: drawables that keep nothing and draw nothing.
using Android.Graphics;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        protected Drawable()
        {
        }

        /// <summary>
        /// Both SetColorFilter overloads ignore their arguments here, unlike Android, where the
        /// filter tints what the drawable draws.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }

        public void SetColorFilter(ColorFilter colorFilter)
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
        }
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable()
        {
        }

        public void SetColor(int argb)
        {
        }

        public void SetCornerRadius(float radius)
        {
        }

        public void SetStroke(int width, int color)
        {
        }
    }

    public class NinePatchDrawable : Drawable
    {
        internal NinePatchDrawable()
        {
        }
    }

    public class StateListDrawable : Drawable
    {
        public StateListDrawable()
        {
        }

        public void AddState(int[] stateSet, Drawable drawable)
        {
        }
    }
}
