/*
 * View model for a video call view. Its navigation hooks do nothing; its only job is to supply a
 * centred notification view model.
 */
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using Telravio.Core.Notifications;
using Telravio.Core.Notifications.ViewModels;
using GalneNix.Builder;
using GalneNix.Resources;
using GalneNix.Services;

namespace GalneNix.ViewModels
{
    public class IceLinkVideoCallViewModel : PropertyChangedHandlerBase, INotificationSupport, INavigateable
    {
        private CenteredNotificationViewModel _notificationViewModel;

        public void NavigatedTo(BaseNavigationArgs arg)
        {
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }

        public CenteredNotificationViewModel NotificationViewModel
        {
            // When none has been set, the first read creates a hidden notification, so the getter
            // never returns null.
            get
            {
                if (_notificationViewModel == null)
                {
                    _notificationViewModel = new CenteredNotificationViewModelBuilder().WithIsVisible(false).Build();
                }
                return _notificationViewModel;
            }
            set { SetValue(ref _notificationViewModel, value, nameof(NotificationViewModel)); }
        }
    }
}
