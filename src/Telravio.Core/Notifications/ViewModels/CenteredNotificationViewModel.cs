/*
 * Holds the bindable state of a centered pop-up: its visibility, a header, a footer with two
 * buttons, and a list of content view models, each assigned through SetValue. The view resolver
 * and the close callback are held only through weak references. Assigning a close callback rewraps
 * both footer button commands. Each wrapper runs the button's previous command and then reports
 * Negative for the first button or Positive for the second. The footer and both buttons must be
 * set before that assignment.
 */
using System;
using System.Collections.Generic;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Notifications.Enums;
using Telravio.Core.Notifications.Models;

namespace Telravio.Core.Notifications.ViewModels
{
    public class CenteredNotificationViewModel : PropertyChangedHandlerBase
    {
        bool _isVisible;
        bool _isFooterVisible;
        PopupHeaderViewModel _popupHeaderViewModel;
        PopupFooterViewModel _popupFooterViewModel;
        IEnumerable<PropertyChangedHandlerBase> _contentViewModels;
        /// <summary>
        /// Weak reference, so this view model does not keep the resolver alive; the getter returns
        /// null once the target is gone.
        /// </summary>
        WeakReference<IResolveViewForViewModelService> _weakResolveViewForViewModelService;
        /// <summary>
        /// Stays null until the first non-null assignment.
        /// </summary>
        WeakReference<Action<NotificationShownCallbackArgs>> _onNotificationClosedCallback;
        readonly ICommandFactoryService _commandFactoryService;

        public bool IsVisible { get { return _isVisible; } set { SetValue(ref _isVisible, value); } }
        public bool IsFooterVisible { get { return _isFooterVisible; } set { SetValue(ref _isFooterVisible, value); } }
        public PopupHeaderViewModel PopupHeaderViewModel { get { return _popupHeaderViewModel; } set { SetValue(ref _popupHeaderViewModel, value); } }
        public PopupFooterViewModel PopupFooterViewModel { get { return _popupFooterViewModel; } set { SetValue(ref _popupFooterViewModel, value); } }
        public IEnumerable<PropertyChangedHandlerBase> ContentViewModels { get { return _contentViewModels; } set { SetValue(ref _contentViewModels, value); } }

        public IResolveViewForViewModelService ResolveViewForViewModelService {
            get {
                IResolveViewForViewModelService resolveService;
                // TryGetTarget leaves the out value null if the target has been collected, so
                // callers must handle a null resolver.
                _weakResolveViewForViewModelService.TryGetTarget(out resolveService);
                return resolveService;
            }
            set {
                IResolveViewForViewModelService currentResolveViewForViewModelService;
                _weakResolveViewForViewModelService.TryGetTarget(out currentResolveViewForViewModelService);

                // Compares against the live target. Assigning the current resolver again skips
                // SetValue entirely.
                if (Equals(currentResolveViewForViewModelService, value))
                {
                    return;
                }

                SetValue(ref _weakResolveViewForViewModelService, new WeakReference<IResolveViewForViewModelService>(value));
            }
        }

        public Action<NotificationShownCallbackArgs> OnNotificationClosedCallback {
            get {

                // No callback has been assigned yet.
                if (_onNotificationClosedCallback == null)
                {
                    return null;
                }

                Action<NotificationShownCallbackArgs> closedCallback;
                // Gives null once the delegate has been collected.
                _onNotificationClosedCallback.TryGetTarget(out closedCallback);
                return closedCallback;
            }
            set{
                // Null is ignored, so this setter cannot clear a callback or undo the command
                // wrapping.
                if (value == null)
                {
                    return;
                }

                _onNotificationClosedCallback = new WeakReference<Action<NotificationShownCallbackArgs>>(value);

                // PopupFooterViewModel and both button view models must be non-null here, or this
                // throws NullReferenceException.
                var firstButtonViewModel = this.PopupFooterViewModel.PopupFooterButtonViewModel1;
                // Wraps whatever command the button holds at this moment. Assigning callbacks
                // twice therefore nests the wrappers, and one press then runs both callbacks.
                var commandOfFirstButtonViewModel = firstButtonViewModel.Command;
                firstButtonViewModel.Command = _commandFactoryService.Create(() =>
                {
                    // The earlier command runs first, with a null parameter, before the decision
                    // is reported.
                    commandOfFirstButtonViewModel?.Execute(null);
                    // The first footer button reports a Negative decision.
                    value.Invoke(new NotificationShownCallbackArgs(NotificationClosedWithDecision.Negative));
                }
                                                            );

                var secondButtonViewModel = this.PopupFooterViewModel.PopupFooterButtonViewModel2;
                var commandOfSecondButtonViewModel = secondButtonViewModel.Command;
                secondButtonViewModel.Command = _commandFactoryService.Create(() =>
                {
                    commandOfSecondButtonViewModel?.Execute(null);
                    // The second footer button reports a Positive decision.
                    value.Invoke(new NotificationShownCallbackArgs(NotificationClosedWithDecision.Positive));
                }
                                                             );
            }
        }

        public CenteredNotificationViewModel(ICommandFactoryService commandFactoryService, IResolveViewForViewModelService resolveViewForViewModelService)
        {
            _commandFactoryService = commandFactoryService;
            // Wrapped at once, so the getter never sees a null reference holder; only its target
            // can be null.
            _weakResolveViewForViewModelService = new WeakReference<IResolveViewForViewModelService>(resolveViewForViewModelService);
        }
    }
}
