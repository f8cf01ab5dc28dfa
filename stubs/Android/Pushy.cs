// Stand-in for the Pushy SDK (ME.Pushy.Sdk): registration gives a device token made up here (one per process);
// pushes arrive only when the host broadcasts them to the app's "pushy.me" receiver.
using System;
using Android.Content;

namespace ME.Pushy.Sdk
{
    public sealed class Pushy : Java.Lang.Object
    {
        private static readonly string Token = "pushy:" + Guid.NewGuid().ToString("N");

        private Pushy()
        {
        }

        public static string Register(Context context) => Token;
    }
}

namespace ME.Pushy.Sdk.Util.Exceptions
{
    public class PushyException : Exception
    {
        public PushyException(string message)
            : base(message)
        {
        }
    }
}
