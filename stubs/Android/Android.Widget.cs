// Stand-in for Mono.Android's Android.Widget: the widgets the Android head touches. They keep their text and
// settings and draw nothing; a toast that is shown is recorded in ActivityHost; a VideoView plays nothing.
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        internal TextView(Context context)
            : base(context)
        {
        }

        // The keyboard's action key; nothing here types, so it is never raised.
        public event EventHandler<EditorActionEventArgs> EditorAction
        {
            add { }
            remove { }
        }

        public string Text { get; set; } = string.Empty;

        public void SetText(ICharSequence text, BufferType type)
        {
            Text = text?.ToString() ?? string.Empty;
        }

        public enum BufferType
        {
            Spannable = 1,
        }

        public class EditorActionEventArgs : EventArgs
        {
            internal EditorActionEventArgs()
            {
            }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }
    }

    public class ImageView : View
    {
        internal ImageView(Context context)
            : base(context)
        {
        }

        internal Bitmap Bitmap { get; private set; }

        internal int ImageResource { get; private set; }

        public void ClearColorFilter()
        {
        }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }

        public void SetImageBitmap(Bitmap bm)
        {
            Bitmap = bm;
            ImageResource = 0;
        }

        public void SetImageResource(int resId)
        {
            ImageResource = resId;
            Bitmap = null;
        }
    }

    public class LinearLayout : ViewGroup
    {
        internal LinearLayout(Context context)
            : base(context)
        {
        }

        public void SetGravity(GravityFlags gravity)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context)
            : base(context)
        {
        }
    }

    public class MediaController : View
    {
        public MediaController(Context context)
            : base(context)
        {
        }

        public void SetAnchorView(View view)
        {
        }
    }

    public class ProgressBar : View
    {
        internal ProgressBar(Context context)
            : base(context)
        {
        }

        public Drawable IndeterminateDrawable { get; set; } = new ColorDrawable(Color.Transparent);

        public Drawable ProgressDrawable { get; set; } = new ColorDrawable(Color.Transparent);
    }

    public class SeekBar : ProgressBar
    {
        internal SeekBar(Context context)
            : base(context)
        {
        }

        public Drawable Thumb { get; } = new ColorDrawable(Color.Transparent);
    }

    public class Toast : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly string _text;

        private Toast(Context context, string text)
        {
            _context = context;
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text);

        // Recorded as a Toast call.
        public void Show()
        {
            ActivityHost.Record(new PlatformCall(CallKind.Toast, _context) { Text = _text });
        }
    }

    public enum ToastLength
    {
        Short = 0,
    }

    public class VideoView : View
    {
        private readonly SurfaceHolder _holder = new SurfaceHolder();

        public VideoView(Context context)
            : base(context)
        {
        }

        public VideoView(Context context, IAttributeSet attrs)
            : base(context)
        {
        }

        public VideoView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context)
        {
        }

        public VideoView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context)
        {
        }

        protected VideoView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public int CurrentPosition => 0;

        /// <summary>
        /// Always 0 here; Android's VideoView gives -1 until a video is prepared.
        /// </summary>
        public int Duration => 0;

        public ISurfaceHolder Holder => _holder;

        internal Android.Net.Uri VideoUri { get; private set; }

        internal bool Playing { get; private set; }

        internal MediaPlayer.IOnCompletionListener CompletionListener { get; private set; }

        internal MediaPlayer.IOnErrorListener ErrorListener { get; private set; }

        public void SetMediaController(MediaController controller)
        {
        }

        public void SetOnCompletionListener(MediaPlayer.IOnCompletionListener l)
        {
            CompletionListener = l;
        }

        public void SetOnErrorListener(MediaPlayer.IOnErrorListener l)
        {
            ErrorListener = l;
        }

        public void SetVideoURI(Android.Net.Uri uri)
        {
            VideoUri = uri;
        }

        /// <summary>
        /// Start only marks Playing, even with no URI set. The completion and error listeners are
        /// kept but never called here.
        /// </summary>
        public void Start()
        {
            Playing = true;
        }

        public void StopPlayback()
        {
            Playing = false;
        }

        private sealed class SurfaceHolder : ISurfaceHolder
        {
            public void SetSizeFromLayout()
            {
            }
        }
    }
}
