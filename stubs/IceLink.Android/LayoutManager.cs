// Stand-in for the video SDK's Android layout manager (FM.IceLink.Android.LayoutManager): it puts the local
// preview and the remote views into the container it was made with (ViewGroup.AddView/RemoveView) and keeps them.
// Nothing is measured or drawn. Safe to call from any thread.
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;

namespace FM.IceLink.Android
{
    public class LayoutManager
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, View> _remoteViews = new Dictionary<string, View>();
        private readonly RelativeLayout _container;
        private View _localView;

        public LayoutManager(RelativeLayout container)
        {
            _container = container;
        }

        public View GetLocalView()
        {
            lock (_lock)
            {
                return _localView;
            }
        }

        /// <summary>Shows the view as the local preview, in place of the one set before.</summary>
        public void SetLocalView(View view)
        {
            lock (_lock)
            {
                if (_localView == view)
                {
                    return;
                }
                Detach(_localView);
                _localView = view;
                Attach(view);
            }
        }

        public void UnsetLocalView()
        {
            lock (_lock)
            {
                Detach(_localView);
                _localView = null;
            }
        }

        /// <summary>Shows the view for the remote media with that id, in place of one added before under it.</summary>
        public void AddRemoteView(string id, View view)
        {
            lock (_lock)
            {
                View previous;
                if (_remoteViews.TryGetValue(id, out previous))
                {
                    if (previous == view)
                    {
                        return;
                    }
                    Detach(previous);
                }
                _remoteViews[id] = view;
                Attach(view);
            }
        }

        public void RemoveRemoteViews()
        {
            lock (_lock)
            {
                foreach (var view in _remoteViews.Values.ToList())
                {
                    Detach(view);
                }
                _remoteViews.Clear();
            }
        }

        private void Attach(View view)
        {
            if (view != null && _container != null)
            {
                _container.AddView(view);
            }
        }

        private void Detach(View view)
        {
            if (view != null && _container != null)
            {
                _container.RemoveView(view);
            }
        }
    }
}
