/*
 * Exposes one bindable CenteredNotificationViewModel for a centered notification view, stored in a
 * backing field and set through SetValue.
 */
using Telravio.Core.Notifications.ViewModels;
using Foundation.Core.BusinessLayer.Utilities;
using GalneNix.Models;

namespace GalneNix.ViewModels
{
	public class CenteredNotificationBaseViewModel : BaseViewModel
	{
		public CenteredNotificationViewModel NotificationViewModel
		{
			get { return _notificationViewModel; }
			set { SetValue(ref _notificationViewModel, value); }
		}

		#region private fields

		private CenteredNotificationViewModel _notificationViewModel;

		#endregion private fields
	}
}
