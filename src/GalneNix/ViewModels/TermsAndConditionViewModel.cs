/*
 * Exposes an accept command that stores the terms acceptance flag as true in the local value store
 * under a fixed key and then closes the modal page.
 */
using System.Windows.Input;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Services;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
		class TermsAndConditionViewModel : BaseViewModel
		{
				private readonly ILocalValueStoreService _localValueStore;
				private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
				private readonly ICustomerService _customerService;

				private Customer _customer;

				public ICommand AcceptCommand { get; protected set; }

				public TermsAndConditionViewModel(ICustomerService customerService, ILocalValueStoreService ILocalValueStoreService,
								INavigationService<PropertyChangedHandlerBase> navigationService)
				{
						_customerService = customerService;
						_navigationService = navigationService;
						_localValueStore = ILocalValueStoreService;
						// The command parameter is ignored, and the flag is stored before
						// BackModal so it is saved before the page closes. Repeated taps just
						// rewrite true, because nothing here writes false.
						AcceptCommand = new Command((s) => 
								{
										this._localValueStore.StoreBoolValue(Constants.LocalValueKey.TermsAndConditionsAcceptance, true);
										_navigationService.BackModal();
								});

				}

				/// <summary>
				/// Adds nothing beyond the base initialisation.
				/// </summary>
				public override void Init()
				{
						base.Init();
				}
		}
}
