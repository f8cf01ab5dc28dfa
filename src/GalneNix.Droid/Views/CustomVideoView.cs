/*
 * A VideoView subclass registered under a fixed Java name so Android layouts can use it. After
 * each layout pass it tells its surface holder to take its size from the laid-out view.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace GalneNix.Droid.Views
{
    /// <summary>
    /// The registered name is the one XML layouts must use, so renaming it breaks any layout that
    /// inflates this view.
    /// </summary>
    [Register("galnenix.CustomVideoView")]
    public class CustomVideoView : VideoView
    {
        public CustomVideoView( Context context )
            : base( context )
        {
        }

        public CustomVideoView( Context context, IAttributeSet attrs )
            : base( context, attrs )
        {
        }

        public CustomVideoView( Context context, IAttributeSet attrs, int defStyleAttr )
            : base( context, attrs, defStyleAttr )
        {
        }

        public CustomVideoView( Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes )
            : base( context, attrs, defStyleAttr, defStyleRes )
        {
        }

        /// <summary>
        /// Called by the runtime when it wraps an existing Java instance instead of creating one.
        /// </summary>
        protected CustomVideoView( IntPtr javaReference, JniHandleOwnership transfer )
            : base( javaReference, transfer )
        {
        }

        protected override void OnLayout( bool changed, int left, int top, int right, int bottom )
        {
            base.OnLayout( changed, left, top, right, bottom );
            base.Holder.SetSizeFromLayout();
        }
    }
}
