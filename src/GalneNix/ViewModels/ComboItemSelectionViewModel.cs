using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Telravio.Core.Logging;
using Telravio.Core.Utils;
using GalneNix.Models;


namespace GalneNix.ViewModels
{
	/// <summary>
	/// Backs a selection list of Setting items and forwards selection changes to an optional
	/// callback.
	/// </summary>
	public class ComboItemSelectionViewModel : BaseViewModel
	{
		#region members

		private ObservableCollection<Setting> _items;

		private Setting _selectedItem;

		private bool _isVisible;

		#endregion

		#region properties

		/// <summary>
		///     Gets or sets settings.
		/// </summary>
		public ObservableCollection<Setting> Items
		{
			get { return _items; }
			set
			{
                SetValue(ref _items, value);
			}
		}

		/// <summary>
		///     Gets or sets selection setting.
		/// </summary>
		public Setting SelectedItem
		{
			get { return _selectedItem; }
			set
			{
                SetValue(ref _selectedItem, value);
			}
		}

		/// <summary>
		///     Gets or sets a flag indicating whether the view is visible.
		/// </summary>
		public bool IsVisible
		{
			get { return _isVisible; }
			set
			{
                SetValue(ref _isVisible, value);
			}
		}

		/// <summary>
		///     Gets or sets a command to be executed when the selection changes.
		/// </summary>
		public Action<Setting> OnSelectedItemChanged { get; set; }

		#endregion

		#region constructors

		public ComboItemSelectionViewModel()
		{
			// Listening to its own PropertyChanged makes OnSelectedItemChanged fire whenever
			// SelectedItem is set through the property.
			PropertyChanged += HandlePropertyChanged;
		}

		#endregion

		#region methods

		/// <summary>
		/// UpdateUI Setting in Collection if the setting has changed
		/// </summary>
		/// <param name="setting">The setting which should be updated </param>
		public void ProcessSettingUpdate(ISetting setting)
		{
            // An ISetting that is not a Setting becomes null and fails the Contains check, so it
            // is logged and ignored.
            var newSetting = setting as Setting;
            if (!Items.Contains(newSetting))
			{
				Log.Error("Cannot update, setting not in collection");
				return;
			}
			// Writing the item back at its own index raises a replace notification, so bound views
			// redraw that entry.
			var index = Items.IndexOf(newSetting);
            Items[index] = newSetting;
		}

		private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The property name is taken from the expression, so renaming SelectedItem keeps the
			// comparison correct.
			if (Equals(e.PropertyName, NameUtils.PropertyName(() => SelectedItem)))
			{
				if (OnSelectedItemChanged != null)
				{
					OnSelectedItemChanged(SelectedItem);
				}
			}
		}

		#endregion
	}
}
