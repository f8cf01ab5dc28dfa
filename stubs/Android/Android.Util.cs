// Stand-in for Mono.Android's Android.Util: DisplayMetrics (a phone's, density 2), IAttributeSet, and Log, which
// writes "D/tag: message" lines to standard error (Android's logcat).
using System;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        internal DisplayMetrics()
        {
        }

        public float Density { get; internal set; } = 2f;
    }

    public interface IAttributeSet
    {
    }

    public sealed class Log : Java.Lang.Object
    {
        private Log()
        {
        }

        public static int Debug(string tag, string msg) => Write('D', tag, msg);

        public static int Error(string tag, string msg) => Write('E', tag, msg);

        public static int Info(string tag, string msg) => Write('I', tag, msg);

        private static int Write(char level, string tag, string msg)
        {
            var line = level + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}
