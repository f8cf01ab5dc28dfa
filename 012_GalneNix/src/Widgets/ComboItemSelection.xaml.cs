using System;

using Xamarin.Forms;

using Telravio.Core.Logging;
using System.Collections.ObjectModel;
using GalneNix.Models;

namespace GalneNix.Widgets
{
	public partial class ComboItemSelection : ContentView
	{
		public static readonly BindableProperty ItemsProperty = BindableProperty.Create(nameof(Items),
			typeof(ObservableCollection<Setting>), typeof(ComboItemSelection), default(ObservableCollection<Setting>), BindingMode.OneWay);

		/// <summary>
		/// TwoWay, so a choice made in the picker is written back to the bound Setting.
		/// </summary>
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem),
			typeof(Setting), typeof(ComboItemSelection), default(Setting), BindingMode.TwoWay);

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
