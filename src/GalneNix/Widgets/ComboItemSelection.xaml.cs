using System;

using Xamarin.Forms;

using Telravio.Core.Logging;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GalneNix.Models;

namespace GalneNix.Widgets
{
	public partial class ComboItemSelection : ContentView
	{
		public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items),
			typeof(ObservableCollection<Setting>), typeof(ComboItemSelection), default(ObservableCollection<Setting>), BindingMode.OneWay,
			propertyChanged: OnItemsChanged);

		/// <summary>
		/// TwoWay, so a choice made in the picker is written back to the bound Setting.
		/// </summary>
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
			typeof(Setting), typeof(ComboItemSelection), default(Setting), BindingMode.TwoWay, coerceValue: KeepSelectionWhileRefilled);

		public ObservableCollection<Setting> Items
		{
			get { return (ObservableCollection<Setting>)GetValue(ItemsProperty); }
			set { SetValue(ItemsProperty, value); }
		}

		public Setting SelectedItem
		{
			get { return (Setting)GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public ComboItemSelection()
		{
			InitializeComponent();
			PickerButton.Clicked += OnPickerClicked;
		}
					

		/// <summary>
		/// A replaced item makes the picker empty and refill its list, which drops its selection and hands null back:
		/// that null is no choice, so the selection is kept.
		/// </summary>
		static object KeepSelectionWhileRefilled(BindableObject bindable, object value)
		{
			var widget = (ComboItemSelection)bindable;
			return value == null && widget.Items != null && widget.CurrentPicker.Items.Count != widget.Items.Count ? widget.SelectedItem : value;
		}

		static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var widget = (ComboItemSelection)bindable;
			if (oldValue != null)
			{
				((ObservableCollection<Setting>)oldValue).CollectionChanged -= widget.OnItemsCollectionChanged;
			}
			if (newValue != null)
			{
				((ObservableCollection<Setting>)newValue).CollectionChanged += widget.OnItemsCollectionChanged;
			}
		}

		/// <summary>
		/// Runs after the picker has refilled its list (it took the items first) and shows the kept selection again.
		/// </summary>
		void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CurrentPicker.SelectedItem = SelectedItem;
		}

		/// <summary>
		/// The button opens the picker by focusing it. Exceptions thrown by Focus are logged and
		/// swallowed so a tap cannot crash the page.
		/// </summary>
		void OnPickerClicked(object sender, EventArgs e)
		{
			try
			{
				CurrentPicker.Focus();			
			}
			catch (Exception ex)
			{ 
				Log.Exception(ex);   
			}
		}
	
	}
}
