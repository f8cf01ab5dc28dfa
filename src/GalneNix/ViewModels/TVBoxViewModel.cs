/*
 * Gives a page a single button that disconnects a TV box. A tap runs a background task that checks
 * the box is available, stops any active streaming and then clears the bond with the box through
 * the bonding service.
 */
using System.Threading.Tasks;
using Telravio.Core.Navigation;
using BluetoothLE.Core.BusinessLayer.BondedDevices;
using BluetoothLE.Core.BusinessLayer.Manager;
using GalneNix.ApplicationLayer.BluetoothLE;
using GalneNix.Builder;
using GalneNix.Resources;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
		public class TVBoxViewModel : ViewWithTitleViewModel, INavigateable
		{
				private readonly ITvBoxManager _tvBoxManager;
				private readonly IBondingService _bondingService;
				private readonly IBleConnectionCallbackHandler _bleConnectionCallbackHandler;

				private ButtonViewModel _disconnectTvBoxButtonViewModel;
				public ButtonViewModel DisconnectTvBoxButtonViewModel
				{
						get { return _disconnectTvBoxButtonViewModel; }
						set { SetValue(ref _disconnectTvBoxButtonViewModel, value); }
				}

				public TVBoxViewModel(
						ITvBoxManager tvBoxManager,
						IBondingService bondingService,
						IBleConnectionCallbackHandler bleConnectionCallbackHandler)
				{
						Title = AppResources.TvBoxPageTitle;

						_tvBoxManager = tvBoxManager;
						_bondingService = bondingService;
						_bleConnectionCallbackHandler = bleConnectionCallbackHandler;

						InitDisconnectTvBoxButton();
				}

				private void InitDisconnectTvBoxButton()
				{
						var buttonText = AppResources.TvBoxPageDisconnectButton;
						// The command wraps an async void method, so Execute returns once the
						// await starts; an exception from the task is raised on the awaiting
						// context rather than returned to the caller.
						DisconnectTvBoxButtonViewModel = new ButtonViewModelBuilder(
								).WithText(buttonText
								).WithCommand(new Command(DisconnectTvBox)
								).WithVisibility(true
                ).Build();
				}

				private async void DisconnectTvBox()
				{
						// Task.Run moves the manager and bonding calls off the calling thread.
						await Task.Run(() =>
						{
								// If no box is available, the tap does nothing.
								if(_tvBoxManager.IsTvBoxAvailable())
								{
										// Streaming is stopped before the bond is cleared, and
										// only when it is active.
										if(_tvBoxManager.IsStreamingActive())
										{
												_tvBoxManager.StopStreaming();
										}

										var tvBox = _tvBoxManager.GetTvBox();
										// GetTvBox can still yield null after the availability
										// check; in that case no bond is cleared.
										if(tvBox != null)
										{
                      						_bondingService.ClearBondedDevice(tvBox);
										}
								}
                		});

				}

				/// <summary>
				/// Both navigation hooks are empty.
				/// </summary>
				public void NavigatedTo(BaseNavigationArgs arg)
				{ }

				public void NavigateFrom(BaseNavigationArgs arg)
				{ }
		}
}
