/*
 * Code-behind for a list of discovered devices. Picking an item decides whether the scan button or
 * the pair button shows, and gives the pair button that device's id. Setting either bool property
 * stores it and runs a button's command.
 */
using GalneNix.Models;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;

namespace GalneNix.Views
{
	public partial class DiscoveredHiPage : ContentPage
	{
		int selectedId;
		private bool _isPermissionGranted;
		private bool _isBluetoothLocationEnabled;
		public DiscoveredHiPage ()
		{
			InitializeComponent();

			// Detaching before attaching keeps the handler from being subscribed twice.
			DiscoveredHiListView.ItemSelected -= DiscoveredHiListOnSelectedItem;
			DiscoveredHiListView.ItemSelected += DiscoveredHiListOnSelectedItem;
		}
		public bool IsPermissionGranted {
			get {
				return _isPermissionGranted;
			}
			set {
				_isPermissionGranted = value;
				// The scan command runs on every assignment, even when the value is unchanged, and
				// gets the new flag as its parameter.
				scanButton.Command.Execute (value);

			}
		}

		public bool IsBluetoothLocationEnabled {
			get {
				return _isBluetoothLocationEnabled;
			}
			set {
				_isBluetoothLocationEnabled = value;
				acousticPairingButton.Command.Execute(null);
			}
		}
		public void DiscoveredHiListOnSelectedItem(object sender, SelectedItemChangedEventArgs selectedItemEventArgs)
		{

			var device = (DiscoveredDeviceViewModel)selectedItemEventArgs.SelectedItem;
			selectedId = device.Id;
			bool isPairOption = false;
			// Monaural devices, or binaural ones with exactly two Guids, can be paired; a binaural
			// device with one Guid keeps the scan button.
			if (device.IsMonaural || (!device.IsMonaural && device.Guids.Count == 2 )) {
				isPairOption = true;
			}
			scanButton.IsVisible = !isPairOption;
			pairButton.IsVisible = isPairOption;
			pairButton.CommandParameter = selectedId;
			DiscoveredHiListView.SetDynamicResource(VisualElement.BackgroundColorProperty, "Transparent");
		}

	}
}
