// Stands in for the phone's screen: what Android would draw for the activity on top, written as text. For a Forms
// activity it walks the visible Xamarin.Forms tree (modal page, navigation/tabbed/carousel/flyout page, layouts, list
// rows) and writes title, toolbar, labels, buttons, entries, switches, sliders, rows and the open pop-ups; for a plain
// Android activity it writes the views its layout handed out. What a finger can touch gets a number (#n). Like the
// platform, it gives each element that comes on screen its registered renderer and makes it platform-enabled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using ImageView = Android.Widget.ImageView;
using TextView = Android.Widget.TextView;

namespace AndroidHost
{
    // One thing on screen that reacts to touch or typing.
    internal sealed class Item
    {
        public int No;
        public string Name;
        public bool Enabled = true;
        public Action Tap;
        public Action<string> Set;
        public Action Enter;
    }

    internal sealed class ScreenText
    {
        public readonly List<string> Lines = new List<string>();
        public readonly List<Item> Items = new List<Item>();

        public string Text => string.Join(Environment.NewLine, Lines);
    }

    internal sealed class Screen
    {
        private const int MaxRows = 40;
        private static readonly Regex Tags = new Regex("<[^>]+>");
        private static readonly Regex Spaces = new Regex(@"\s+");
        private static readonly object NoRenderer = new object();
        private static readonly Dictionary<int, string> IdNames = typeof(GalneNix.Droid.Resource.Id).GetFields()
            .Where(f => f.IsLiteral).GroupBy(f => (int)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name);
        private readonly ConditionalWeakTable<Element, object> _renderers = new ConditionalWeakTable<Element, object>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private readonly Phone _phone;
        private ScreenText _out;
        private int _depth;
        private int _fold;
        private bool _interactive;
        private string _lastLabel;

        public Screen(Phone phone)
        {
            _phone = phone;
        }

        public ScreenText Render()
        {
            _out = new ScreenText();
            _depth = 0;
            _fold = 0;
            _lastLabel = null;
            _interactive = _phone.Popups.Count == 0;
            var top = _phone.Top;
            var forms = top as FormsApplicationActivity;
            if (top == null)
            {
                Line("=== home screen: the app is " + (_phone.Task.Count == 0 ? "not running (`launcher` starts it)" : "in the background (`launcher` brings it back)") + " ===");
            }
            else if (forms == null)
            {
                RenderNative(top);
            }
            else if (forms.FormsApplication?.MainPage == null)
            {
                Line("=== " + top.GetType().Name + ": blank (no page yet) ===");
            }
            else
            {
                RenderPage(forms.FormsApplication.MainPage);
            }
            // A pop-up takes every touch until it is answered.
            _interactive = true;
            foreach (var popup in _phone.Popups)
            {
                _depth = 0;
                Line("+-- " + popup.Kind + (string.IsNullOrEmpty(popup.Title) ? string.Empty : ": " + Clean(popup.Title)));
                _depth = 1;
                if (!string.IsNullOrEmpty(popup.Message))
                {
                    Line(Clean(popup.Message));
                }
                if (popup.Write != null)
                {
                    var first = popup.Buttons[0].Act;
                    Act("input: \"" + popup.Read() + "\"", "input", set: popup.Write, enter: () => _phone.Answer(popup, first));
                }
                foreach (var (text, act) in popup.Buttons)
                {
                    Act("[" + text + "]", text, () => _phone.Answer(popup, act));
                }
            }
            return _out;
        }

        // ---- Forms ----

        private void RenderPage(Page root)
        {
            var modals = root.Navigation.ModalStack;
            var chain = new List<Page>();
            for (var page = modals.Count > 0 ? modals[modals.Count - 1] : root; page != null; page = Inner(page))
            {
                chain.Add(page);
                OnScreen(page);
            }
            if (chain[0].Bounds.Width <= 0)
            {
                var size = Xamarin.Forms.Device.Info.ScaledScreenSize;
                chain[0].Layout(new Rectangle(0, 0, size.Width, size.Height));
            }
            var leaf = chain[chain.Count - 1];
            var title = Enumerable.Reverse(chain).Select(p => p.Title).FirstOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? leaf.GetType().Name;
            var path = string.Join(" > ", chain.Select(Describe)) + (modals.Count > 0 ? ", modal " + modals.Count : string.Empty);
            Line("=== " + Clean(title) + " ===  (" + path + (_phone.Busy ? ", busy" : string.Empty) + ")");
            var toolbar = chain.SelectMany(p => p.ToolbarItems).Distinct().ToList();
            if (toolbar.Count > 0)
            {
                Line("toolbar:");
                _depth++;
                foreach (var item in toolbar)
                {
                    Act("[" + (item.Text ?? FileName(item.IconImageSource)) + "]", item.Text, () => ((IMenuItemController)item).Activate(), enabled: item.IsEnabled);
                }
                _depth--;
            }
            foreach (var page in chain)
            {
                if (page is TabbedPage tabbed)
                {
                    Line("tabs:");
                    _depth++;
                    foreach (var tab in tabbed.Children)
                    {
                        Act((tab == tabbed.CurrentPage ? "(current) " : string.Empty) + "tab " + tab.Title, tab.Title, () => tabbed.CurrentPage = tab);
                    }
                    _depth--;
                }
                else if (page is FlyoutPage flyout && flyout.Flyout != null)
                {
                    Line("menu (" + (flyout.IsPresented ? "open" : "closed") + "): " + flyout.Flyout.Title);
                    _depth++;
                    OnScreen(flyout.Flyout);
                    Children(flyout.Flyout);
                    _depth--;
                    Line("content:");
                }
            }
            Children(leaf);
        }

        private static Page Inner(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation: return navigation.CurrentPage;
                case TabbedPage tabbed: return tabbed.CurrentPage;
                case CarouselPage carousel: return carousel.CurrentPage;
                case FlyoutPage flyout: return flyout.Detail;
                default: return null;
            }
        }

        private static string Describe(Page page)
        {
            switch (page)
            {
                case NavigationPage navigation: return "NavigationPage[" + navigation.Navigation.NavigationStack.Count + "]";
                case CarouselPage carousel: return page.GetType().Name + " " + (carousel.Children.IndexOf(carousel.CurrentPage) + 1) + "/" + carousel.Children.Count;
                default: return page.GetType().Name;
            }
        }

        // The visual children: a page's or view's content, a layout's children, a control template's tree.
        private void Children(Element element)
        {
            _depth++;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                Visit(child);
            }
            _depth--;
        }

        private void Visit(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            OnScreen(element);
            var enabled = (element as VisualElement)?.IsEnabled ?? true;
            var name = _lastLabel != null && _lastLabel.Length <= 40 ? _lastLabel : null;
            switch (element)
            {
                case Label label:
                    var text = Clean(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text);
                    if (text.Length == 0)
                    {
                        return;
                    }
                    _lastLabel = text;
                    if (Tappable(label))
                    {
                        Act("<" + text + ">", text, () => SendTap(label), enabled: enabled);
                    }
                    else if (_fold == 0)
                    {
                        Line(text);
                    }
                    return;
                case Button button:
                    Act("[" + Clean(button.Text) + "]", button.Text, () => ((IButtonController)button).SendClicked(), enabled: enabled);
                    return;
                case Image image:
                    if (Tappable(image))
                    {
                        Act("<image " + FileName(image.Source) + ">", FileName(image.Source), () => SendTap(image), enabled: enabled);
                    }
                    return;
                case Entry entry:
                    name = entry.Placeholder ?? name ?? "entry";
                    Act("entry (" + name + "): \"" + (entry.IsPassword ? new string('*', (entry.Text ?? string.Empty).Length) : entry.Text) + "\"", name,
                        set: t => entry.Text = t, enter: () => ((IEntryController)entry).SendCompleted(), enabled: enabled);
                    return;
                case Editor editor:
                    name = editor.Placeholder ?? name ?? "editor";
                    Act("editor (" + name + "): \"" + editor.Text + "\"", name, set: t => editor.Text = t, enter: () => ((IEditorController)editor).SendCompleted(), enabled: enabled);
                    return;
                case Switch toggle:
                    name = name ?? "switch";
                    Act(name + ": " + (toggle.IsToggled ? "on" : "off"), name, () => toggle.IsToggled = !toggle.IsToggled, t => toggle.IsToggled = IsOn(t), enabled: enabled);
                    return;
                case CheckBox check:
                    name = name ?? "checkbox";
                    Act((check.IsChecked ? "[x] " : "[ ] ") + name, name, () => check.IsChecked = !check.IsChecked, t => check.IsChecked = IsOn(t), enabled: enabled);
                    return;
                case Slider slider:
                    name = name ?? "slider";
                    Act(name + ": " + slider.Value.ToString("0.##", CultureInfo.InvariantCulture) + " (" + slider.Minimum + " to " + slider.Maximum + ")", name, set: t => slider.Value = Number(t), enabled: enabled);
                    return;
                case Stepper stepper:
                    name = name ?? "stepper";
                    Act(name + ": " + stepper.Value.ToString("0.##", CultureInfo.InvariantCulture) + " (" + stepper.Minimum + " to " + stepper.Maximum + ")", name, set: t => stepper.Value = Number(t), enabled: enabled);
                    return;
                case Picker picker:
                    var options = picker.Items.ToList();
                    name = picker.Title ?? name ?? "picker";
                    Act("picker " + name + ": " + (picker.SelectedIndex >= 0 && picker.SelectedIndex < options.Count ? options[picker.SelectedIndex] : "-") + " {" + string.Join(" | ", options) + "}", name,
                        set: t => picker.SelectedIndex = int.TryParse(t, out var index) ? index : options.FindIndex(o => string.Equals(o, t, StringComparison.OrdinalIgnoreCase)), enabled: enabled);
                    return;
                case ProgressBar progress:
                    Line("progress " + (int)(progress.Progress * 100) + "%");
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                    {
                        Line("(busy)");
                    }
                    return;
                case WebView web:
                    var source = web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? Clean(html.Html) : string.Empty;
                    Line("web: " + Cut(source, 300));
                    return;
                case ListView list:
                    Rows(list);
                    _lastLabel = null;
                    return;
                case ItemsView items:
                    Items(items);
                    _lastLabel = null;
                    return;
            }
            if (element is View view && Tappable(view))
            {
                // A tappable layout is one touch target: its texts make one line, its own controls follow.
                Act("<" + Cut(Texts(view), 200) + ">", Texts(view), () => SendTap(view), enabled: enabled);
                _fold++;
                Children(view);
                _fold--;
                return;
            }
            _depth--;
            Children(element);
            _depth++;
        }

        private void Rows(ListView list)
        {
            if (list.Header is View header)
            {
                Visit(header);
            }
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // At most MaxRows (40) groups, and at most 40 rows in each, are written and get a
            // touch target, so rows past that cannot be tapped here; an Android ListView lets the
            // user scroll to any row.
            for (var g = 0; g < (list.IsGroupingEnabled ? rows.Count : 1) && g < MaxRows; g++)
            {
                var group = list.IsGroupingEnabled ? rows.GetGroup(g) : rows;
                if (list.IsGroupingEnabled)
                {
                    Line("group: " + CellText(group.HeaderContent));
                }
                for (var i = 0; i < group.Count && i < MaxRows; i++)
                {
                    int groupIndex = g, index = i;
                    var cell = group[i];
                    var selected = list.SelectedItem != null && Equals(cell.BindingContext, list.SelectedItem);
                    Row(cell, CellText(cell), selected, () =>
                    {
                        if (list.IsGroupingEnabled)
                        {
                            list.NotifyRowTapped(groupIndex, index, null);
                        }
                        else
                        {
                            list.NotifyRowTapped(index, null);
                        }
                    }, (cell as ViewCell)?.View, cell.IsEnabled);
                }
                if (group.Count > MaxRows)
                {
                    Line("... " + (group.Count - MaxRows) + " more rows");
                }
            }
            if (list.Footer is View footer)
            {
                Visit(footer);
            }
        }

        // CollectionView: each item's view from the ItemTemplate (made once and kept, as the platform recycles).
        private void Items(ItemsView items)
        {
            var selectable = items as SelectableItemsView;
            var all = (items.ItemsSource ?? new object[0]).Cast<object>()
                .SelectMany(o => (items as GroupableItemsView)?.IsGrouped == true && o is IEnumerable group && !(o is string) ? group.Cast<object>() : new[] { o }).ToList();
            if (all.Count == 0 && items.EmptyView != null)
            {
                Line(Clean(items.EmptyView is View empty ? Texts(empty) : items.EmptyView.ToString()));
            }
            // Only the first MaxRows (40) items are written and get a touch target, so later items
            // cannot be tapped here; an Android CollectionView lets the user scroll to every item.
            foreach (var item in all.Take(MaxRows))
            {
                var made = _itemViews.GetOrCreateValue(items);
                if (!made.TryGetValue(item, out var view))
                {
                    var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
                    var content = template?.CreateContent();
                    view = content as View ?? (content as ViewCell)?.View;
                    if (view != null)
                    {
                        view.BindingContext = item;
                        view.Parent = items;
                    }
                    made[item] = view;
                }
                var selected = selectable != null && (Equals(selectable.SelectedItem, item) || (selectable.SelectedItems?.Contains(item) ?? false));
                Row(null, view != null ? Texts(view) : Clean(item?.ToString()), selected, () =>
                {
                    if (selectable?.SelectionMode == SelectionMode.Single)
                    {
                        selectable.SelectedItem = item;
                    }
                    else if (selectable?.SelectionMode == SelectionMode.Multiple)
                    {
                        // In Multiple mode a tap here only adds the item to SelectedItems, so
                        // tapping an item that is already selected does not deselect it. On
                        // Android, Xamarin.Forms' CollectionView removes an already selected item
                        // when it is tapped.
                        selectable.SelectedItems.Add(item);
                    }
                }, view, true);
            }
            if (all.Count > MaxRows)
            {
                Line("... " + (all.Count - MaxRows) + " more items");
            }
        }

        private void Row(Cell cell, string text, bool selected, Action tap, View content, bool enabled)
        {
            if (cell != null)
            {
                OnScreen(cell);
            }
            Act("* " + Cut(text, 200) + (selected ? "  (selected)" : string.Empty), text, tap, enabled: enabled);
            if (content != null)
            {
                _fold++;
                _depth++;
                Visit(content);
                _depth--;
                _fold--;
            }
        }

        private static string CellText(Cell cell)
        {
            var text = cell is TextCell textCell ? Join(textCell.Text, textCell.Detail) : cell is ViewCell viewCell && viewCell.View != null ? Texts(viewCell.View) : string.Empty;
            return text.Length > 0 ? text : Clean(cell?.BindingContext?.ToString());
        }

        // ---- plain Android views ----

        private void RenderNative(Activity activity)
        {
            var label = activity.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().FirstOrDefault()?.Label;
            Line("=== " + (label ?? activity.GetType().Name) + " ===  (" + activity.GetType().Name + ")");
            _depth++;
            foreach (var found in activity.ContentView?.FoundViews.OrderBy(f => f.Key).ToList() ?? new List<KeyValuePair<int, Android.Views.View>>())
            {
                var view = found.Value;
                var name = IdNames.TryGetValue(found.Key, out var known) ? known : "0x" + found.Key.ToString("x");
                if (view.Visibility != Android.Views.ViewStates.Visible)
                {
                    continue;
                }
                // Only a TextView with text and an ImageView are shown. The text becomes a plain
                // line with no touch target, and only image views can be tapped; other visible
                // views are left out, although Android draws them and lets the user touch them.
                if (view is TextView text && Clean(text.Text).Length > 0)
                {
                    Line(Clean(text.Text));
                }
                else if (view is ImageView)
                {
                    Act("[" + name + "]", name, () =>
                    {
                        if (!view.PerformClick())
                        {
                            _phone.Say("[host] nothing reacts to a tap on " + name);
                        }
                    });
                }
            }
            _depth--;
        }

        // An element that comes on screen gets what the platform gives it: the renderer registered for its type
        // ([assembly: ExportRenderer / ExportCell]; made once, SetElement or GetCell), and it is platform-enabled (Forms
        // holds a page's DisplayAlert / DisplayActionSheet back until then).
        private void OnScreen(Element element)
        {
            if (element is VisualElement visual)
            {
                ((IVisualElementController)visual).IsPlatformEnabled = true;
            }
            if (_renderers.TryGetValue(element, out _))
            {
                return;
            }
            _renderers.Add(element, NoRenderer);
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type == null || type.IsAbstract)
            {
                return;
            }
            _phone.Guard("the renderer " + type.Name + " of " + element.GetType().Name, () =>
            {
                var renderer = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, Forms.Context);
                _renderers.AddOrUpdate(element, renderer);
                if (element is Cell cell && renderer is CellRenderer cellRenderer)
                {
                    cellRenderer.GetCell(cell, null, null, Forms.Context);
                }
                else
                {
                    type.GetMethod("SetElement", new[] { typeof(VisualElement) })?.Invoke(renderer, new object[] { element });
                }
            });
        }

        // ---- helpers ----

        private void Line(string text) => _out.Lines.Add(new string(' ', _depth * 2) + text);

        private void Act(string text, string name, Action tap = null, Action<string> set = null, Action enter = null, bool enabled = true)
        {
            if (!_interactive)
            {
                Line(text);
                return;
            }
            var item = new Item { No = _out.Items.Count + 1, Name = Clean(name), Tap = tap, Set = set, Enter = enter, Enabled = enabled };
            _out.Items.Add(item);
            Line("#" + item.No + " " + text + (enabled ? string.Empty : "  (disabled)"));
        }

        private static bool Tappable(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private static void SendTap(View view)
        {
            foreach (var gesture in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                gesture.SendTapped(view);
            }
        }

        // The visible texts inside a view, joined (else the name of its first picture).
        private static string Texts(Element element)
        {
            var parts = new List<string>();
            string picture = null;
            void Walk(Element e)
            {
                if (e is VisualElement visual && !visual.IsVisible)
                {
                    return;
                }
                switch (e)
                {
                    case Label label: parts.Add(label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text); return;
                    case Button button: parts.Add(button.Text); return;
                    case Image image: picture = picture ?? "image " + FileName(image.Source); return;
                    case ListView _: return;
                    case ItemsView _: return;
                }
                foreach (var child in ((IElementController)e).LogicalChildren)
                {
                    Walk(child);
                }
            }
            Walk(element);
            var joined = Join(parts.ToArray());
            return joined.Length > 0 ? joined : picture ?? string.Empty;
        }

        private static string Join(params string[] parts) => string.Join(" | ", parts.Select(Clean).Where(p => p.Length > 0));

        private static string Clean(string text) => text == null ? string.Empty : Spaces.Replace(Tags.Replace(text, " "), " ").Trim();

        private static string Cut(string text, int length) => text.Length <= length ? text : text.Substring(0, length) + "...";

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        private static string FileName(ImageSource source) => source is FileImageSource file ? file.File : source is UriImageSource uri ? uri.Uri?.ToString() : source?.GetType().Name ?? "-";

        internal static bool IsOn(string value) => new[] { "on", "true", "1", "yes", "x" }.Contains((value ?? string.Empty).Trim().ToLowerInvariant());
    }
}
