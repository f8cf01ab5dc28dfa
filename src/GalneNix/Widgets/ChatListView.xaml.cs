/*
 * A ListView that shows a bound collection of chat interactions and keeps the view scrolled to the
 * newest one. Setting ChatMessages first unhooks the previous collection's change event, then
 * makes the new value the ItemsSource. If that value is an ObservableCollection, the list
 * subscribes to its changes and runs the change handler once right away with a Reset. Every later
 * change scrolls to the last item, and tapping an item clears the selection.
 */
using System.Linq;
using GalneNix.Models;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class ChatListView : ListView
	{
		/// <summary>
		/// Chat messages.
		/// </summary>
		public static readonly BindableProperty ChatMessagesProperty =
			BindableProperty.Create("ChatMessages", typeof(System.Collections.ObjectModel.ObservableCollection<ChatInteraction>), typeof(ChatListView),
		                        default(System.Collections.ObjectModel.ObservableCollection<ChatInteraction>), BindingMode.OneWay, null, OnChatMessagesChanged);

		/// <summary>
		/// Gets or sets the chat messages.
		/// </summary>
		/// <value>The chat messages.</value>
		public System.Collections.ObjectModel.ObservableCollection<ChatInteraction> ChatMessages
		{
			get { return (System.Collections.ObjectModel.ObservableCollection<ChatInteraction>)GetValue(ChatMessagesProperty); }
			set { SetValue(ChatMessagesProperty, value); }
		}

		public ChatListView()
		{
			InitItemTapped();
		}

		private void InitItemTapped()
		{
			// Clears SelectedItem after each tap on a non-null item, so no row stays selected.
			ItemTapped += (sender, e) =>
			{
				if (e.Item == null) return;
				((ListView)sender).SelectedItem = null;
			};
		}

		private static void OnChatMessagesChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var myList = bindable as ChatListView;

			if (myList == null)
			{
				Telravio.Core.Logging.Log.Error("Called with wrong bindable object type");
				return;
			}

			// The old collection is detached first so its changes no longer scroll this list after
			// it has been replaced.
			myList.HandleOldChatMessagesCollection(oldvalue);

			var obsColl = newvalue as System.Collections.ObjectModel.ObservableCollection<ChatInteraction>;
			if (obsColl == null)
			{
				// Any other enumerable, or null, still becomes ItemsSource but gets no change
				// tracking, so the list will not scroll when it changes.
				myList.ItemsSource = newvalue as System.Collections.IEnumerable;
				return;
			}

			myList.ItemsSource = obsColl;
			obsColl.CollectionChanged += myList.OnChatMessagesChanged;
			// A Reset is sent by hand so the list scrolls to the end as soon as it is bound,
			// without waiting for a first change.
			myList.OnChatMessagesChanged(obsColl, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
		}

		private void HandleOldChatMessagesCollection(object oldvalue)
		{
			var obsColl = oldvalue as System.Collections.ObjectModel.ObservableCollection<ChatInteraction>;
			if (obsColl == null)
				return;

			obsColl.CollectionChanged -= OnChatMessagesChanged;
		}

		private void OnChatMessagesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			var collection = sender as System.Collections.Generic.IEnumerable<ChatInteraction>;
			if (collection == null)
			{
				Telravio.Core.Logging.Log.Error($"Sender has to be of type {sender.GetType()}");
				return;
			}
			// Copies the items so Last() walks a list; on an empty collection the handler returns
			// without scrolling.
			var items = collection.ToList();

			if (!items.Any())
				return;

			var item = items.Last();

			// Scrolls without animation so the last message ends up at the bottom edge.
			ScrollTo(item, ScrollToPosition.End, false);
		}
	}
}
