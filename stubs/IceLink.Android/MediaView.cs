// Stand-in for the view the SDK's Android media render into (the camera preview, a remote peer's video): a plain
// view. Nothing is drawn; Visibility and the layout it is put in are all there is to see.
using Android.Content;
using Android.Views;

namespace FM.IceLink.Android
{
    internal sealed class MediaView : View
    {
        internal MediaView(Context context, string name)
            : base(context)
        {
            Name = name;
        }

        // "local camera" or "remote <media id>": for a host printing the layout.
        internal string Name { get; }

        public override string ToString() => "MediaView(" + Name + ")";
    }
}
