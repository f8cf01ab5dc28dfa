// Stand-in for Mono.Android's Android.Database.ContentObserver: hears the changes ContentResolver announces, on its
// Handler's looper (the main thread's queue) when it has one.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Database
{
    public abstract class ContentObserver : Java.Lang.Object
    {
        private readonly Handler _handler;

        protected ContentObserver(Handler handler)
        {
            _handler = handler;
        }

        protected ContentObserver(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual void OnChange(bool selfChange)
        {
        }

        internal void DispatchChange(bool selfChange)
        {
            if (_handler == null)
            {
                OnChange(selfChange);
            }
            else
            {
                _handler.PostDelayed(() => OnChange(selfChange), 0);
            }
        }
    }
}
