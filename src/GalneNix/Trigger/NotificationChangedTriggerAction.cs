/*
 * Rebuilds the child views of a CenteredNotificationView's ContentLayout each time the trigger
 * fires, creating one view per content view model of its CenteredNotificationViewModel. Each
 * prerequisite is checked in turn: sender, a binding context of the right type, the content list,
 * the resolve service and the layout. If any one is missing, the existing children are left
 * untouched.
 */
using Telravio.Core.MVVM;
using Telravio.Core.Notifications.ViewModels;
using GalneNix.Widgets;
using Xamarin.Forms;

namespace GalneNix.Trigger
{
	public class NotificationChangedTriggerAction : TriggerAction<CenteredNotificationView>
	{
		protected override void Invoke(CenteredNotificationView sender)
		{
			if (sender == null)
			{
				return;
			}

			var bindingContext = sender.BindingContext;

			if (bindingContext == null)
			{
				return;
			}

			if (!(bindingContext is CenteredNotificationViewModel notificationViewModel))
			{
				return;
			}

			var viewModels = notificationViewModel.ContentViewModels;

			if (viewModels == null)
			{
				return;
			}

			var resolveViewForViewModelService = notificationViewModel.ResolveViewForViewModelService;

			if (resolveViewForViewModelService == null)
			{
				return;
			}

			var contentLayout = sender.ContentLayout;

			if (contentLayout == null)
			{
				return;
			}

			// Clearing first makes repeated firing replace the children rather than append to
			// them. New views are added in the order the content view models enumerate.
			contentLayout.Children.Clear();
			foreach (var contentViewModel in viewModels)
			{
				var view = (View)resolveViewForViewModelService.CreateForViewModel<View, PropertyChangedHandlerBase>(contentViewModel);
				view.BindingContext = contentViewModel;
				contentLayout.Children.Add(view);
			}
		}
	}
}
