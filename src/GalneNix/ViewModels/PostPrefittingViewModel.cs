/*
 * Sets up the screen shown at the end of prefitting. Heading, description, background and button
 * are fixed in the constructor and exposed through getters only. The button sends a tracking
 * event, closes this modal and opens the next pairing screen. With Bluetooth on, that screen is
 * the Bluetooth instructions. With Bluetooth off, it is the pairing process, but only when remote
 * fitting is enabled. Every later exit just pops that modal.
 */
using System;
using System.Windows.Input;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Models;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Views;

namespace GalneNix.ViewModels
{
	class PostPrefittingViewModel : ViewWithTitleViewModel
	{
		private string _backgroundImageSource;
		/// <summary>
		/// No setter and no change notification; the value is fixed by the constructor before any
		/// binding reads it.
		/// </summary>
		public string BackgroundImageSource
		{
			get { return _backgroundImageSource; }
		}

		private string _heading;
		public string Heading
		{
			get { return _heading; }
		}

		private string _description;
		public string Description
		{
			get { return _description; }
		}

		private ButtonViewModel _bottomButtonViewModel;
		public ButtonViewModel BottomButtonViewModel
		{
			get { return _bottomButtonViewModel; }
		}

		private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
		private readonly ICommandFactoryService _commandFactoryService;
		private readonly IHearingDeviceService _hearingDeviceService;
		private readonly IUserTrackingAndFilteringService _userTrakcingService;
		private readonly ICustomerService _customerService;

		public PostPrefittingViewModel(ICommandFactoryService commandFactoryService, INavigationService<PropertyChangedHandlerBase> navigationService, 
			IHearingDeviceService hearingDeviceService, ICustomerService customerService, IUserTrackingAndFilteringService userTrakcingService)
		{
			_commandFactoryService = commandFactoryService;
			_navigationService = navigationService;
			_hearingDeviceService = hearingDeviceService;
			_userTrakcingService = userTrakcingService;
			_customerService = customerService;

			InitTitle();
			InitDescription();
			InitBackgroundImage();
			InitBottomButtonViewModel();
		}

		private void InitTitle()
		{
			_heading = AppResources.PreFittingEndTitle;
		}

		private void InitDescription()
		{
			// RemoteFittingEnabled is read once, at construction; a later change does not update
			// the text.
			_description = _hearingDeviceService.RemoteFittingEnabled
				? AppResources.PreFittingEndContent
				: AppResources.PreFittingEndContentOther;
		}

		private void InitBackgroundImage()
		{
			_backgroundImageSource = "daily_satisfaction_intertitial_bg.png";
		}

		private void InitBottomButtonViewModel()
		{
			// Tracking starts first but is not awaited (async void); the modal is popped before
			// the next pairing screen is pushed.
			Action executeAction = () =>
			{
				TrackPrefittingEndedEvent();

				_navigationService.BackModal();
				ContinuteToPairingStep();
			};
			ICommand command = _commandFactoryService.Create(executeAction);

			_bottomButtonViewModel = new ButtonViewModelBuilder()
				.WithText(AppResources.PreFittingEndButton)
				.WithCommand(command)
				.Build();
		}

		private void ContinuteToPairingStep()
		{
			// Reads Bluetooth state from the same hearing device service used for remote fitting.
			if (!_hearingDeviceService.BluetoothEnabled)
			{
				PrepareForPairingProcess();
				return;
			}

			PrepareForBLEPairing();
		}

		private void PrepareForPairingProcess()
		{
			// Without remote fitting, nothing further is shown after this screen is closed.
			if (!_hearingDeviceService.RemoteFittingEnabled)
			{
				return;
			}

			// Skipping and finishing both pop the pairing modal and do nothing else.
			Action executeCancel = () =>
			{
				_navigationService.BackModal();
			};
			ICommand cancelCommand = _commandFactoryService.Create(executeCancel);

			var viewModel = CreateViewModel<PairingProcessViewModel>();
			viewModel.LeftButtonTitle = AppResources.TextOnBoardingSkip;
			viewModel.LeftButtonCommand = cancelCommand;

			viewModel.OnFinish += () =>
			{
				_navigationService.BackModal();
			};

			_navigationService.NavigateModal(viewModel);
		}

		/// <summary>
		/// Opens the Bluetooth instructions modally; skipping and finishing both just pop it.
		/// </summary>
		private void PrepareForBLEPairing()
		{
			var viewModel = CreateViewModel<BluetoothInstructionsViewModel>();
			viewModel.OnPairingSkip += (sender, e) =>
			{
				_navigationService.BackModal();
			};
			viewModel.OnFinish += (sender, e) =>
			{
				_navigationService.BackModal();
			};
			_navigationService.NavigateModal(viewModel);
		}

        #region Tracking

		/// <summary>
		/// Sends no event when no customer is found. A customer without an Id value is tracked with
		/// an empty id.
		/// </summary>
		private async void TrackPrefittingEndedEvent()
		{
			Customer customer = await _customerService.GetCustomerAsync();
			if (customer == null)
			{
				return;
			}

			string customerId =  customer.Id != null && customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;

			var trackableActionContextData = new TrackableActionContextDataBuilder()
				.WithDataSet(TrackablePrefittingEnded.CustomerIdDataSetId, customerId)
				.Build();
			
			var trackableActionConnected = new TrackableActionBuilder()
				.WithId(TrackablePrefittingEnded.ActionId)
				.WithContextData(trackableActionContextData)
				.Build();
			_userTrakcingService.Track(trackableActionConnected);
		}

        #endregion
	}
}
