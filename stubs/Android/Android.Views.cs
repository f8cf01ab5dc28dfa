// Stand-in for Mono.Android's Android.Views and Android.Views.InputMethods. Nothing is drawn. There are no layout
// files: an inflated layout (SetContentView, LayoutInflater.Inflate) makes each view the first time FindViewById asks
// for it, of the asked type, and keeps it under its id (View.FoundViews); a host can read them and PerformClick.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Dictionary<int, View> _found = new Dictionary<int, View>();

        protected View(Context context)
        {
            _context = context;
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            _context = Application.Context;
        }

        public event EventHandler Click;

        public Context Context => _context;

        public int Height { get; private set; }

        public Resources Resources => (_context ?? Application.Context).Resources;

        public float ScaleY { get; set; } = 1f;

        public ViewStates Visibility { get; set; }

        public int Width { get; private set; }

        public IBinder WindowToken => null;

        // Hands out the view kept under the id, making one of type T (with its (Context) constructor) the first time.
        public T FindViewById<T>(int id) where T : View
        {
            lock (_found)
            {
                if (_found.TryGetValue(id, out var known))
                {
                    return known as T;
                }
                if (typeof(T).IsAbstract)
                {
                    return null;
                }
                var constructor = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Context) }, null);
                if (constructor == null)
                {
                    return null;
                }
                var view = (T)constructor.Invoke(new object[] { _context });
                _found[id] = view;
                return view;
            }
        }

        public void Invalidate()
        {
        }

        /// <summary>
        /// Changed is always passed as true, while Android's passes it only when the view's bounds
        /// changed.
        /// </summary>
        public void Layout(int l, int t, int r, int b)
        {
            Width = r - l;
            Height = b - t;
            OnLayout(true, l, t, r, b);
        }

        /// <summary>
        /// Does nothing; Android's Measure runs the view's measuring and records its measured size.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public void SetBackground(Drawable background)
        {
        }

        public void SetBackgroundResource(int resid)
        {
        }

        public void SetLayerType(LayerType layerType, Paint paint)
        {
        }

        // ---- host entry points (PerformClick is Android API too) ----

        // Raises Click, as a tap does; true if anyone listened.
        public bool PerformClick()
        {
            var click = Click;
            click?.Invoke(this, EventArgs.Empty);
            return click != null;
        }

        // The views FindViewById has handed out, by id.
        public IReadOnlyDictionary<int, View> FoundViews
        {
            get
            {
                lock (_found)
                {
                    return new Dictionary<int, View>(_found);
                }
            }
        }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context)
            : base(context)
        {
        }

        public void AddView(View child)
        {
            lock (_children)
            {
                _children.Add(child);
            }
        }

        public int ChildCount
        {
            get
            {
                lock (_children)
                {
                    return _children.Count;
                }
            }
        }

        public View GetChildAt(int index)
        {
            lock (_children)
            {
                return index >= 0 && index < _children.Count ? _children[index] : null;
            }
        }

        public void RemoveView(View view)
        {
            lock (_children)
            {
                _children.Remove(view);
            }
        }

        /// <summary>
        /// Draws nothing and returns false; Android's draws the child.
        /// </summary>
        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime) => false;
    }

    // The root of an inflated layout (there is no layout file to read).
    internal sealed class InflatedLayout : ViewGroup
    {
        internal InflatedLayout(Context context, int layoutId)
            : base(context)
        {
            LayoutId = layoutId;
        }

        internal int LayoutId { get; }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        internal LayoutInflater(Context context)
        {
            _context = context;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var layout = new InflatedLayout(root?.Context ?? _context, resource);
            if (attachToRoot && root != null)
            {
                root.AddView(layout);
                return root;
            }
            return layout;
        }
    }

    public interface ISurfaceHolder
    {
        void SetSizeFromLayout();
    }

    public class Window : Java.Lang.Object
    {
        internal Window()
        {
        }

        internal WindowManagerFlags Flags { get; private set; }

        /// <summary>
        /// The flags are only kept in Flags; no real window changes, so screen-on, lock-screen and
        /// fullscreen flags have no effect.
        /// </summary>
        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }

        /// <summary>
        /// Always true; Android's returns whether the feature is supported and throws once content
        /// has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    [Flags]
    public enum GravityFlags
    {
        Start = 8388611,
        End = 8388613,
    }

    public enum LayerType
    {
        Software = 1,
    }

    public enum MeasureSpecMode
    {
        Exactly = 1073741824,
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
    }

    public enum WindowFeatures
    {
        ActionBar = 8,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        Fullscreen = 1024,
        ForceNotFullscreen = 2048,
        ShowWhenLocked = 524288,
        TurnScreenOn = 2097152,
        DismissKeyguard = 4194304,
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        Go = 2,
        Done = 6,
    }

    public enum HideSoftInputFlags
    {
        None = 0,
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}
