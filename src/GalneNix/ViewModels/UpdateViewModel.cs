/*
 * Offers an update command that opens the platform's store URL; CanSkip is a bindable flag that
 * this class never sets.
 */
using System;
using System.Windows.Input;
using GalneNix.Services.Interfaces;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
		public class UpdateViewModel : BaseViewModel
		{
				private bool _canSkip;
				public bool CanSkip
				{
						get { return _canSkip; }
						set { SetValue(ref _canSkip, value); }
				}

				private ICommand _updateCommand;
				public ICommand UpdateCommand
				{
						get { return _updateCommand; }
						set { SetValue(ref _updateCommand, value); }
				}
				
				public UpdateViewModel(IPackagePlatformService platformService)
				{
						var url = platformService.StoreUrl;
						// The Uri is built in the constructor, so a null StoreUrl throws
						// ArgumentNullException and a malformed one throws UriFormatException at
						// construction, not on tap.
						var storeUri = new Uri(url);
						// The command ignores its parameter and hands the stored Uri to
						// Device.OpenUri.
						UpdateCommand = new Command((_) => 
								{
										Xamarin.Forms.Device.OpenUri(storeUri);
								});
				}
		}
}
