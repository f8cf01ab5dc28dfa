/*
 * Runs the instruction screen shown before pairing, with two panels and one Next command. From
 * panel 1, iOS swaps to panel 2. Other platforms close this modal and open the discovered-devices
 * view model modally, with a toolbar back action. From panel 2, the command closes the modal and,
 * on Android only, opens a fresh pairing view model, wires its skip, finish and firmware events,
 * and starts Pair. Child OnFinish and OnPairingSkip events are forwarded through this view model's
 * own events.
 */
using System;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using System.Windows.Input;
using Telravio.Core.Navigation;
using Telravio.Core.Builder;
using GalneNix.Resources;
using Xamarin.Forms;
using Foundation.Core.BusinessLayer.Configuration;
using Autofac;

namespace GalneNix.ViewModels
{
	public class BluetoothInstructionsViewModel : ViewWithTitleViewModel
	{
		private readonly ICommandFactoryService _commandFactoryService;
		private bool _isPanel1Visible;
		private bool _isPanel2Visible;
		/// <summary>
		/// Created at construction and replaced on the Android panel-2 path, so handlers are
		/// attached to a new instance each time.
		/// </summary>
		private BLEPairingProcessViewModel _blePairingProcessViewModel;
		private readonly ILocator _locator;

		public event EventHandler OnFinish;
		public event EventHandler OnPairingSkip;
		/// <summary>
		/// The text properties read AppResources on every get and raise no change notification.
		/// </summary>
		public string SubTitle
		{
			get { return AppResources.BluetoothConnectionInstructionPairingSetUpTitle; }
		}

		public string Caption1
		{
			get { return AppResources.BluetoothConnectionInstructionPairingSetUpCaption1; }
		}

		public string Caption2
		{
			get { return AppResources.BluetoothConnectionInstructionPairingSetUpCaption2; }
		}

		public string Bullet1
		{
			get { return AppResources.BluetoothConnectionInstructionPairingSetUpCaption2Bullet1; }
		}

		public string Bullet2
		{
			get { return AppResources.BluetoothConnectionInstructionPairingSetUpCaption2Bullet2; }
		}

		public string Bullet3
		{
			get { return AppResources.BluetoothConnectionInstructionPairingSetUpCaption2Bullet3; }
		}

		public string Instruction1
		{
			get { return AppResources.BluetoothConnectionInstructionPairing1; }
		}

		public string Instruction2
		{
			get { return AppResources.BluetoothConnectionInstructionPairing2; }
		}

		public string Instruction3
		{
			get { return AppResources.BluetoothConnectionInstructionPairing3; }
		}

		public string Instruction4
		{
			get { return AppResources.BluetoothConnectionInstructionPairing4; }
		}

		public string Step1
		{
			get { return AppResources.BluetoothConnectionInstructionPairing2Bullet1; }
		}

		public string Step2
		{
			get { return AppResources.BluetoothConnectionInstructionPairing2Bullet2; }
		}

		public string Step3
		{
			get { return AppResources.BluetoothConnectionInstructionPairing2Bullet3; }
		}

		public string Next
		{
			get { return AppResources.CaptionNext; }
		}

		public bool IsPanel1Visible
		{
			get { return _isPanel1Visible; }
			set { this.SetValue(ref _isPanel1Visible, value); }
		}

		public bool IsPanel2Visible
		{
			get { return _isPanel2Visible; }
			set { this.SetValue(ref _isPanel2Visible, value); }
		}

		public ICommand NextCommand { get; private set; }


		public BluetoothInstructionsViewModel(
			INavigationService<PropertyChangedHandlerBase> navigationService,
			ICommandFactoryService commandFactoryService)
		{
			_commandFactoryService = commandFactoryService;
			_locator = App.Locator;
			_blePairingProcessViewModel = _locator.CreateInstance<BLEPairingProcessViewModel>();
			Title = AppResources.BluetoothConnectionInstructionTitle;

			// Panel 1 starts shown and panel 2 hidden; NextCommand decides what to do from
			// IsPanel1Visible.
			IsPanel1Visible = true;
			IsPanel2Visible = false;

			NextCommand = _commandFactoryService.Create(async () =>
			{
				if (IsPanel1Visible)
				{
					this.IsPanel1Visible = !this.IsPanel1Visible;

					// On Android, panel 2 is never shown. Both panels end up hidden while the flow
					// moves to the discovered-devices page, whose scan and bonding are Android's.
					if (AppData.ApplicationPlatform == EnumPlatform.iOS)
					{
						// The swap only shows panel 2 because panel 2 starts hidden and nothing
						// else in this class shows it.
						this.IsPanel2Visible = !this.IsPanel2Visible;
					}
					else
					{
						// Awaited, so this modal is closed before the discovered-devices modal
						// opens.
						await navigationService.BackModal();
						var vm = BaseViewModel.CreateViewModel<DiscoveredHiViewModel>();
						// Forwards the child's sender, so subscribers see the discovered-devices
						// view model as sender. Each press makes a new child with its own
						// handlers.
						vm.OnFinish += (sender, e) =>
						{
							if (OnFinish != null)
							{
								OnFinish(sender, EventArgs.Empty);
							}
						};
						vm.OnPairingSkip += (sender, e) =>
						{
							if (OnPairingSkip != null)
							{
								OnPairingSkip(sender, EventArgs.Empty);
							}
						};
						navigationService.NavigateModal(vm, this.GetNavigationArgsForNavigator(navigationService));
					}
				}
				else
				{
					await navigationService.BackModal();
					if (Foundation.Core.BusinessLayer.Configuration.AppData.ApplicationPlatform == Foundation.Core.BusinessLayer.Configuration.EnumPlatform.Android)
					{
						// A fresh instance is used so handlers from an earlier run are not
						// attached twice.
						_blePairingProcessViewModel = _locator.CreateInstance<BLEPairingProcessViewModel>();

						_blePairingProcessViewModel.LeftButtonTitle = AppResources.TextOnBoardingSkip;
						// The skip button does nothing, not even close the modal, when
						// OnPairingSkip has no subscribers.
						_blePairingProcessViewModel.LeftButtonCommand = new Command(() =>
						{
							if (OnPairingSkip != null)
							{
								navigationService.BackModal();
								OnPairingSkip(this, EventArgs.Empty);
							}
						});
						// The pairing screen's Next has already called BackModal; this closes one
						// more modal, and only when OnFinish has subscribers.
						_blePairingProcessViewModel.OnFinish += (sender, e) =>
						{
							if (OnFinish != null)
							{
								navigationService.BackModal();
								OnFinish(sender, EventArgs.Empty);
							}
						};
						// Closes the pairing modal first, then opens the firmware page resolved
						// from AppContainer instead of the locator.
						_blePairingProcessViewModel.OnFirmwareValidationFailed += async (sender, e) =>
						{
							await navigationService.BackModal();
							var firmwareUpdatedPageViewModel = AppContainer.Container.Resolve<FirmwareUpdatedPageViewModel>();
							navigationService.NavigateModal(firmwareUpdatedPageViewModel);
						};
						// Handlers are attached before Pair starts. On Android, Pair only sets
						// OnGoing, so the result must come from elsewhere.
						navigationService.NavigateModal(_blePairingProcessViewModel);
						_blePairingProcessViewModel.Pair(0);
					}
				}
			});
		}

		private BaseNavigationArgs GetNavigationArgsForNavigator(INavigationService<PropertyChangedHandlerBase> navigationService)
		{
			var toolbarArgs = new ToolbarArgsBuilder()
				.WithTitle(AppResources.CaptionBack)
				.WithAction(() =>
				{
					// With a skip subscriber, Back raises skip and leaves the modal open; only
					// without one does it close the modal.
					if (OnPairingSkip != null)
					{
						OnPairingSkip(this, EventArgs.Empty);
						return;
					}

					navigationService.BackModal();
				})
				.Build();

			var navigationArgs = new BaseNavigationArgsBuilder()
				.WithNavigationMode(NavigationMode.Modal)
				.WithNavigationFeature(NavigationFeature.Toolbar)
				.WithToolbar(toolbarArgs)
				.BuildBase();

			return navigationArgs;
		}
	}
}
