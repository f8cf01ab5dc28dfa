/*
 * Lists Bluetooth debug screens and opens the chosen one modally. Each DebugViewItem pairs a title
 * with an Open action. That action creates its view model through the app locator and navigates
 * with the arguments DebugViewModel builds for this navigation service. Selection works as a
 * one-shot command rather than as lasting state.
 */
using System.Collections.Generic;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using GalneNix.Models;

namespace GalneNix.ViewModels.Debugging
{
	public class DebugBluetoothViewModel : ViewWithTitleViewModel, INavigateable
	{
		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

		public IEnumerable<DebugViewItem> BluetoothOptions { get; set; }

		private DebugViewItem _selectedOption;
		public DebugViewItem SelectedOption
		{
			get => _selectedOption;
			set
			{
				// Returns when the value did not change or is null.
				if (!SetValue(ref _selectedOption, value) || _selectedOption == null)
				{
					return;
				}

				// Opens the item, then clears the selection so the same option can be tapped
				// again. That nested set to null returns at the check above.
				_selectedOption.Open();
				SelectedOption = null;
			}
		}

		public DebugBluetoothViewModel(INavigationService<PropertyChangedHandlerBase> navigationService)
		{
			_navigationService = navigationService;

			Title = "Debug Bluetooth: Options";

			InitOptions();
		}

		private void InitOptions()
		{
			BluetoothOptions = new HashSet<DebugViewItem>
			{
				new DebugViewItem
				{
					Title = "Bluetooth Connection",
					Open = () =>
					{
						var viewModel = CreateViewModel<DebugBluetoothConnectionViewModel>();
						_navigationService.NavigateModal(viewModel, GetNavigationArgs(_navigationService));
					}
				},
				new DebugViewItem
				{
					Title = "Active Program Info & FitBit",
					Open = () =>
					{
						var viewModel = CreateViewModel<DebugBluetoothActiveProgramInfoFitbitViewModel>();
						_navigationService.NavigateModal(viewModel, GetNavigationArgs(_navigationService));
					}
				},
			};
		}

		private static T CreateViewModel<T>() where T : class => GetLocator().CreateInstance<T>();

		public static ILocator GetLocator()
		{
			return App.Locator;
		}

		public static BaseNavigationArgs GetNavigationArgs(INavigationService<PropertyChangedHandlerBase> navigationService)
		{
			return DebugViewModel.GetNavigationArgsForNavigator(navigationService);
		}

		public void NavigatedTo(BaseNavigationArgs arg)
		{
			// Clears any selection left over from before navigating away, so returning to the page
			// shows nothing selected.
			SelectedOption = null;
		}

		public void NavigateFrom(BaseNavigationArgs arg)
		{
		}
	}
}
