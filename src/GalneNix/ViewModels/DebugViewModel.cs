/*
 * Presents a fixed list of debugging tools and opens the chosen one as a modal page.
 * GenerateOptions builds each DebugViewItem with a title and an Open delegate, which creates the
 * tool's view model and navigates to it with the back-toolbar arguments from
 * GetNavigationArgsForNavigator. Selecting an item through SelectedOption runs its Open delegate
 * and then clears the selection. NavigatedTo clears it again on return, so the same tool can be
 * chosen repeatedly.
 */
using System.Linq;
using GalneNix.ViewModels;
using GalneNix.Models;
using MyHearing.Core;
using Foundation.Core.BusinessLayer.Commands;
using GalneNix.ViewModels.Debugging;
using Telravio.Core.Navigation;
using Telravio.Core.Builder;
using GalneNix.Resources;
using GalneNix.Services;
using Telravio.Core.MVVM;
using System.Collections.ObjectModel;

namespace GalneNix.ViewModels
{
    public class DebugViewModel : ViewWithTitleViewModel, INavigateable
    {
        private DebugViewItem _selectedOption;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IJourneyDataService _journeyDataService;

        /// <summary>
        /// A plain auto-property that raises no change notification; the constructor fills it
        /// before anything reads it.
        /// </summary>
        public ObservableCollection<DebugViewItem> Options { get; set; }

        public DebugViewItem SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                // Work happens only when SetValue returns true for the new value.
                if (SetValue(ref _selectedOption, value))
                {
                    if (_selectedOption != null)
                    {
                        // Open runs while the item is still selected. The selection is cleared
                        // only afterwards.
                        _selectedOption.Open();
                        // Re-enters this setter with null; since _selectedOption is then null the
                        // inner branch is skipped, so the recursion stops after one level.
                        SelectedOption = null;
                    }


                }
            }
        }

        public DebugViewModel(INavigationService<PropertyChangedHandlerBase> navigationService, IJourneyDataService  journeyDataService)
        {
            _navigationService = navigationService;
            _journeyDataService = journeyDataService;
            Title = "Debug View";

            GenerateOptions();
        }

        private void GenerateOptions()
        {
            // Items sit in the collection in the order written here.
            var options = new ObservableCollection<DebugViewItem>
            {
                new DebugViewItem
                {
                    Title = "Log",
                    Open = () =>
                    {
                        // The log page is constructed directly with new, since LogViewModel takes
                        // no constructor arguments; the other tools come from CreateViewModel.
                        var logViewmodel = new LogViewModel();
                        // Each Open call builds fresh toolbar arguments whose Back action closes
                        // this modal.
                        _navigationService.NavigateModal(logViewmodel, GetNavigationArgsForNavigator(_navigationService));
                    }
                },

                new DebugViewItem
                {
                    Title = "Bluetooth",
                    Open = () =>
                    {
                        var debugBluetoothViewModel = CreateViewModel<DebugBluetoothViewModel>();
                        _navigationService.NavigateModal(debugBluetoothViewModel, GetNavigationArgsForNavigator(_navigationService));
                    }
                },

                new DebugViewItem
                {
                    Title = "Tone Generator",
                    Open = () =>
                    {
                        var debugDeviceViewModel = CreateViewModel<ToneGeneratorViewModel>();
                        _navigationService.NavigateModal(debugDeviceViewModel, GetNavigationArgsForNavigator(_navigationService));
                    }
                },

                new DebugViewItem
                {
                    Title = "Configure Video/Audio Call",
                    Open = () =>
                    {
                        var debugVideoCallViewModel = CreateViewModel<DebugVideoCallViewModel>();
                        _navigationService.NavigateModal(debugVideoCallViewModel, GetNavigationArgsForNavigator(_navigationService));
                    }
                },

                new DebugViewItem
                {
                    Title = "Simulate Program Update",
                    Open = () =>
                    {
                        var viewModel = CreateViewModel<DebugProgramUpdateViewModel>();
                        _navigationService.NavigateModal(viewModel, GetNavigationArgsForNavigator(_navigationService));
                    }
                },

                new DebugViewItem
                {
                    Title = "Reconnect to HCP",
                    Open = () =>
                    {
                        var viewModel = CreateViewModel<DebugReconnectHcpViewModel>();
                        _navigationService.NavigateModal(viewModel, GetNavigationArgsForNavigator(_navigationService));
                    }
                },

                new DebugViewItem
                {
                    Title = "Trigger Push Messages",
                    Open = () =>
                    {
                        var viewModel = CreateViewModel<DebugTriggerPushMessagesViewModel>();
                        _navigationService.NavigateModal(viewModel, GetNavigationArgsForNavigator(_navigationService));
                    }
                },
            };

            this.Options = options;
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            SelectedOption = null;
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {

        }


		/// <summary>
		/// Static, with the navigation service passed in, so the Open delegates can call it with
		/// the captured service. Back calls BackModal with no arguments.
		/// </summary>
		public static BaseNavigationArgs GetNavigationArgsForNavigator(INavigationService<PropertyChangedHandlerBase> navigationService)
		{
			var toolbarArgs = new ToolbarArgsBuilder ()
				.WithTitle (AppResources.CaptionBack)
				.WithAction (() =>
				{
					navigationService.BackModal ();
				})
				.Build ();

			return new BaseNavigationArgsBuilder ()
				.WithNavigationMode (NavigationMode.Modal)
				.WithNavigationFeature (NavigationFeature.All)				
				.WithToolbar (toolbarArgs)
				.BuildBase ();
		}
    }
}
