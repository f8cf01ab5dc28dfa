/*
 * A horizontally scrolling pager in which each ItemsSource entry becomes a view from ItemTemplate
 * inside an inner horizontal StackLayout. Every child is stretched to the viewport width, so one
 * page fills the view. SelectedIndex and SelectedItem are bindable and kept in step. An index
 * change raises IndexChanged at once and restarts a timer whose Elapsed handler then sets
 * SelectedItem and calls ScrollToTop. A SelectedItem change looks up its index among the
 * children's binding contexts, and replacing ItemsSource rebuilds every child while trying to keep
 * the selected item's position.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class PagingScrollView : ScrollView
    {
        /// <summary>
        /// Defaults to 0. BindableProperty runs the change handler only when the value actually
        /// differs, which stops the index-to-item round trip from looping.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create("SelectedIndex", typeof(int),
            typeof(PagingScrollView), 0, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
                ((PagingScrollView) bindable).UpdateSelectedItem());

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create<PagingScrollView,System.Collections.IList>(view => view.ItemsSource, null,
            BindingMode.OneWay,
            propertyChanged: (bindableObject, oldValue, newValue) => ((PagingScrollView) bindableObject).ItemsSourceChanged(),
            propertyChanging: (bindableObject, oldValue, newValue) => ((PagingScrollView) bindableObject).ItemsSourceChanging());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(object),
            typeof(PagingScrollView), null, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
                ((PagingScrollView) bindable).UpdateSelectedIndex());
        
        /// <summary>
        /// Holds the page views; Children exposes its collection directly.
        /// </summary>
        private readonly StackLayout _stack;
        private Timer _selectedItemTimer;
        public Action ScrollToTop { get; set; }

        public PagingScrollView()
        {
            Orientation = ScrollOrientation.Horizontal;
            _stack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            _selectedItemTimer = new Timer(300);
            _selectedItemTimer.Elapsed += SelectedItemTimerElapsed;
            Content = _stack;
        }

        private int _selectedIndex = 0;
        /// <summary>
        /// A public delegate field rather than an event, so outside code can both subscribe and
        /// invoke it, as ContentPagerViewHelper does to initialise its controls.
        /// </summary>
        public EventHandler<IndexChangedArgs> IndexChanged;

        public System.Collections.Generic.IList<View> Children
        {
            get
            {
                return _stack.Children;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Setting WidthRequest triggers another layout pass. The flag makes that nested call
            // return after the base layout instead of setting the widths again.
            base.LayoutChildren(x, y, width, height);
            if (_layingOutChildren)
            {
                return;
            }
            
            _layingOutChildren = true;
            foreach (var item in Children)
            {
                item.WidthRequest = width;
            }
            _layingOutChildren = false;
        }
        
        public int SelectedIndex
        {
            get
            {
                return (int)GetValue(PagingScrollView.SelectedIndexProperty);
            }
            set
            {
                // The write is posted to the main thread, so reading SelectedIndex right after
                // setting it can still return the old value.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => SetValue(PagingScrollView.SelectedIndexProperty, value));
            }
        }

        public System.Collections.IList ItemsSource
        {
            get
            {
                return (System.Collections.IList)GetValue(PagingScrollView.ItemsSourceProperty);
            }
            set
            {
                SetValue(PagingScrollView.ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Runs before the new list is stored and records where the selected item sat in the old
        /// list, or -1 if it was absent.
        /// </summary>
        private void ItemsSourceChanging()
        {
            if (ItemsSource == null)
            {
                return;
            }
            _selectedIndex = ItemsSource.IndexOf(SelectedItem);
        }

        /// <summary>
        /// Needs ItemTemplate to be set already. A null ItemsSource leaves the pager empty.
        /// </summary>
        private void ItemsSourceChanged()
        {
            _stack.Children.Clear();

            foreach (var item in ItemsSource ?? new object[0])
            {
                var child = (View)ItemTemplate.CreateContent();
                if (child != null)
                {
                    child.BindingContext = item;
                }

                var contentPagerView = child as ContentPagerView;
                var contentViewModel = item as ViewModels.ContentViewModel;

                // ContentPagerView pages get the view model's values copied onto their own
                // properties, in addition to the binding context.
                if (contentPagerView != null && contentViewModel != null)
                {
                    contentPagerView.ShowHeading = contentViewModel.ShowHeading;
                    contentPagerView.IsPrefittingContent = contentViewModel.IsPrefittingContent;
                    contentPagerView.ContentItem = contentViewModel.ContentItem;
                }

                _stack.Children.Add(child);
            }

            // Restores the remembered position only if it fits the new page count. A value of -1,
            // or one that is too large, leaves SelectedIndex as it was.
            if (_selectedIndex >= 0 && _selectedIndex < _stack.Children.Count)
            {
                SelectedIndex = _selectedIndex;
            }
        }

        public DataTemplate ItemTemplate { get; set; }

        public object SelectedItem
        {
            get { return GetValue(PagingScrollView.SelectedItemProperty); }
            set { SetValue(PagingScrollView.SelectedItemProperty, value); }
        }

        /// <summary>
        /// Returns early when the selected item is this view's own binding context. If no child's
        /// binding context matches, SelectedIndex becomes -1, which UpdateSelectedItem reports as
        /// First.
        /// </summary>
        private void UpdateSelectedIndex()
        {
            if (SelectedItem == BindingContext)
            {
                return;
            }

            SelectedIndex = Children.Select(c => c.BindingContext).ToList().IndexOf(SelectedItem);
        }

        private bool _layingOutChildren;



        private void UpdateSelectedItem()
        {
            // Stopping before starting restarts the timer on every change, so quick successive
            // page changes lead to one SelectedItem update once they pause.
            _selectedItemTimer.Stop();
            _selectedItemTimer.Start();

            if (IndexChanged != null)
            {
                // Last is false when there are no items, and an index of -1 counts as First.
                IndexChanged(this, new IndexChangedArgs
                {
                    Index = SelectedIndex,
                    First = SelectedIndex <= 0,
                    Last = ItemsSource != null ? SelectedIndex >= ItemsSource.Count - 1 : false
                });
            }
        }

        private void SelectedItemTimerElapsed(object sender, EventArgs e)
        {
            // An index outside the children yields a null SelectedItem.
            SelectedItem = SelectedIndex > -1 && SelectedIndex < Children.Count ? Children[SelectedIndex].BindingContext : null;

            if (ScrollToTop != null)
            {
                ScrollToTop();
            }
        }

        /// <summary>
        /// Forwards to every page that implements IUpdatableView.
        /// </summary>
        public void UpdateUI()
        {
            if (_stack != null && _stack.Children != null)
            {
                foreach (var child in _stack.Children)
                {
                    var updatableView = child as IUpdatableView;
                    if (updatableView != null)
                    {
                        updatableView.UpdateUI();
                    }
                }
            }
        }

        /// <summary>
        /// Same bounds as the helper's left arrow: never goes below 0.
        /// </summary>
        public void ToLeft()
        {
            if (SelectedIndex - 1 >= 0)
            {
                SelectedIndex--;
            }
        }

        public void ToRight()
        {
            // Also tolerates a null ItemsSource, unlike the helper's right arrow.
            if (ItemsSource != null && SelectedIndex + 1 < ItemsSource.Count)
            {
                SelectedIndex++;
            }
        }

        public void UpdateContentLayoutHeight(int height)
        {
            _stack.HeightRequest = height;
        }
    }
}
