// Stand-in for Mono.Android's Android.Graphics: Color (a real ARGB value), Bitmap/BitmapFactory (the size is read
// from a PNG header; nothing is decoded), and Canvas/Paint/Path/Rect/PorterDuff that draw nothing.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        internal Color(int argb)
        {
            _argb = argb;
        }

        internal Color(byte r, byte g, byte b, byte a)
        {
            _argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public static Color Transparent => new Color(0);

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        // #RRGGBB or #AARRGGBB, as on Android; anything else throws.
        public static Color ParseColor(string colorString)
        {
            // Color names such as "red" throw here, whereas Android's parseColor also accepts a
            // fixed list of names.
            if (colorString == null || colorString.Length < 7 || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new ArgumentException("Unknown color: " + colorString);
            }
            var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
            {
                value |= 0xFF000000;
            }
            return new Color(unchecked((int)value));
        }

        public static implicit operator int(Color color) => color._argb;

        public override string ToString() => "#" + ((uint)_argb).ToString("X8", CultureInfo.InvariantCulture);
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Height { get; }

        public int Width { get; }
    }

    public sealed class BitmapFactory : Java.Lang.Object
    {
        private BitmapFactory()
        {
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        // A PNG gives its size; any other non-empty data a 1x1 bitmap; empty data null.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (data == null || length <= 0)
            {
                return null;
            }
            if (length >= 24 && data[offset] == 0x89 && data[offset + 1] == (byte)'P' && data[offset + 2] == (byte)'N' && data[offset + 3] == (byte)'G')
            {
                return new Bitmap(BigEndian(data, offset + 16), BigEndian(data, offset + 20));
            }
            // Data that is not a PNG gives a 1x1 bitmap here, while Android decodes other formats
            // and returns null for data it cannot decode; opts is ignored.
            return new Bitmap(1, 1);
        }

        private static int BigEndian(byte[] data, int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];

        public class Options : Java.Lang.Object
        {
            public Options()
            {
            }

            public bool InMutable { get; set; }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
        }

        /// <summary>
        /// ClipPath always answers true and Save always 1 here; on Android they report whether the
        /// clip is non-empty and the current save count.
        /// </summary>
        public bool ClipPath(Path path) => true;

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }

        public void DrawPath(Path path, Paint paint)
        {
        }

        public void Restore()
        {
        }

        public int Save() => 1;
    }

    public class ColorFilter : Java.Lang.Object
    {
        internal ColorFilter()
        {
        }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public bool AntiAlias { get; set; }

        public Color Color { get; set; }

        public float StrokeWidth { get; set; }

        public void SetStyle(Style style)
        {
        }

        public sealed class Style : Java.Lang.Object
        {
            private Style()
            {
            }

            public static Style Stroke { get; } = new Style();
        }
    }

    public class Path : Java.Lang.Object
    {
        public Path()
        {
        }

        public void AddCircle(float x, float y, float radius, Direction dir)
        {
        }

        public sealed class Direction : Java.Lang.Object
        {
            private Direction()
            {
            }

            public static Direction Ccw { get; } = new Direction();
        }
    }

    public class PorterDuff : Java.Lang.Object
    {
        private PorterDuff()
        {
        }

        public sealed class Mode : Java.Lang.Object
        {
            private Mode()
            {
            }

            public static Mode SrcIn { get; } = new Mode();
        }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }

    public sealed class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom)
        {
        }
    }
}
