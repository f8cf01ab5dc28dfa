/*
 * Queues notification requests and shows them one at a time in whichever current view model
 * implements INotificationSupport. A background service thread repeatedly takes the shared lock
 * and shows the queue head when nothing is shown. Pressing a footer button on a shown item
 * dequeues it and clears the view model, so a later pass shows the next item. Immediate requests
 * skip the queue and are assigned to the current view model at once. Navigation changes run on a
 * worker task that reassigns the head notification to the new view model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using Telravio.Core.Notifications.Enums;
using Telravio.Core.Notifications.Models;
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Notifications
{
    public class XamarinNotificationService : INotificationService
    {
        #region Fields

        /// <summary>
        /// Supplies the current view model and raises an event when it changes.
        /// </summary>
        readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

        /// <summary>
        /// True while SetNotificationViewModel has assigned a non-null notification. It stops
        /// ProcessNotificationStack from showing another item, and RemoveCurrentNotification resets
        /// it.
        /// </summary>
        bool _notificationIsCurrentlyShown;
        /// <summary>
        /// FIFO of pending non-immediate requests. The head is the item being shown or the next to
        /// show. Invalidated items are dropped only when they reach the head.
        /// </summary>
        readonly System.Collections.Generic.Queue<EnqueueNotificationArgs> _enqueuedNotificationArgs = new System.Collections.Generic.Queue<EnqueueNotificationArgs>();
        /// <summary>
        /// Guards the queue and the fields below across the service thread, worker tasks and direct
        /// callers.
        /// </summary>
        readonly System.Object _lockObject = new System.Object();
        ServiceThread _serviceThread;

        #endregion

        #region Properties

        public int CountOfNotificationsToBeShown => _enqueuedNotificationArgs.Count;

        /// <summary>
        /// The last item handed to a view model, queued or immediate. RemoveCurrentNotification
        /// checks its mode to decide whether to dequeue, and DismissNotification hides the pop-up
        /// only for this item.
        /// </summary>
        private EnqueueNotificationArgs _currentlyShownNotificationArgs;

        /// <summary>
        /// The item that last had OnCurrentNotificationClosed chained on by
        /// CallOnNotificationClosed, so the same head does not get the handler twice.
        /// </summary>
        private EnqueueNotificationArgs _closeHandlerAttachedArgs;

        #endregion

        #region Constructors

        public XamarinNotificationService(INavigationService<PropertyChangedHandlerBase> navigationService)
        {
            _navigationService = navigationService;

            ConfigureNotificationProcessing();

            // The handler moves work onto a worker task, so the thread raising the event does not
            // wait for the lock.
            _navigationService.OnCurrentViewModelChanged += OnCurrentViewModelChanged;
        }

        void OnCurrentViewModelChanged(object sender, PropertyChangedHandlerBase currentViewModel)
        {
            // Takes the lock inside the task, so navigation handling is serialized with enqueueing
            // and the service thread; exceptions are logged, not rethrown.
            Task.Run(() =>
            {
                try
                {
                    System.Threading.Monitor.Enter(_lockObject);

                    HandleCurrentViewModelChanged(currentViewModel);

                } catch (Exception e) {
                    Log.Exception(e);
                } finally {
                    System.Threading.Monitor.Exit(_lockObject);
                }
            });
        }

        void HandleCurrentViewModelChanged(PropertyChangedHandlerBase currentViewModel)
        {
            // View models without INotificationSupport are ignored, and the head stays queued for
            // a later page.
            var viewModelWithNotificationSupport = currentViewModel as INotificationSupport;

            if (viewModelWithNotificationSupport == null)
            {
                return;
            }

            // When the queue is empty, this is a freshly built placeholder from
            // EnqueueNotificationArgsBuilder.
            var notificationArgs = GetCurrentNotificationArgs();

            // Only when items are queued does the head get its close handler and count as shown.
            // SetNotificationInViewModel also returns early on an empty queue, so the placeholder
            // is never assigned.
            if (_enqueuedNotificationArgs.Any())
            {
                CallOnNotificationClosed();
                _currentlyShownNotificationArgs = notificationArgs;
            }

            SetNotificationInViewModel(notificationArgs, viewModelWithNotificationSupport);
        }

        EnqueueNotificationArgs GetCurrentNotificationArgs()
        {
            // Each call on an empty queue builds a new object. The identity check in
            // CallOnNotificationClosed therefore never matches it, and every new placeholder gets
            // a handler chained.
            if (!_enqueuedNotificationArgs.Any())
            {
                return new EnqueueNotificationArgsBuilder().Build();
            }
            // Peek leaves the item queued; only RemoveFirstNotificationInQueue removes it.
            return _enqueuedNotificationArgs.Peek();
        }

        void ConfigureNotificationProcessing()
        {
            // Builds an infinite service thread that calls OnProcessNotifications at the
            // configured loop interval.
            var serviceThreadCreationArgs = new ServiceThreadCreationArgsBuilder()
                .WithLoopInterval(350)
                .WithThreadType(Types.ServiceThreadType.Infinite)
                .WithMethodToBeExecuted(OnProcessNotifications)
                .Build();

            _serviceThread = new ServiceThread(serviceThreadCreationArgs);
        }

        void OnProcessNotifications(DedicatedServiceThreadInfrastructure threadInfrastructure)
        {
            // Waits up to 1000 ms for the lock. If the lock is still held, this pass is skipped
            // and the next loop iteration tries again.
            var hasSucceededEnteringCriticalSection = System.Threading.Monitor.TryEnter(_lockObject, 1000);
            if (!hasSucceededEnteringCriticalSection)
            {
                return;
            }

            try {
                ProcessNotificationStack();
            } catch (Exception e) {
                Log.Exception(e);
            } finally {
                System.Threading.Monitor.Exit(_lockObject);
            }
        }

        public EnqueueNotificationArgs GetElementAt(int index)
        {
            // Enumerates the queue without taking the lock. Index 0 is the head, and an
            // out-of-range index throws ArgumentOutOfRangeException.
            return _enqueuedNotificationArgs.ElementAt(index);
        }

        public void EnqueueNotificationAsync(EnqueueNotificationArgs notificationArgs)
        {
            // Returns before the item is queued, so CountOfNotificationsToBeShown may not yet
            // include it.
            Task.Run(() =>
            {
                EnqueueNotification(notificationArgs);
            });
        }

        public void EnqueueNotification(EnqueueNotificationArgs notificationArgs)
        {
            try {
                System.Threading.Monitor.Enter(_lockObject);

                // Immediate notifications bypass the queue and are shown at once.
                if (notificationArgs.AppearanceMode == NotificationAppearanceMode.Immediately)
                {
                    // If there is no current view model, the immediate request is dropped rather
                    // than queued.
                    HandleNotificationHasToAppearImmediately(notificationArgs);
                    return;
                }

                // Nothing is shown here; a later service-thread pass picks the item up.
                _enqueuedNotificationArgs.Enqueue(notificationArgs);                
            } catch (Exception e) {
                Log.Exception(e);
            } finally {
                System.Threading.Monitor.Exit(_lockObject);
            }
        }

        void HandleNotificationHasToAppearImmediately(EnqueueNotificationArgs notificationArgs)
        {
            INotificationSupport viewModelWithNotificationSupport;
            var hasViewModelWithNotificationSupport = TryGetCurrentViewModelWithNotificationSupport(out viewModelWithNotificationSupport);

            if (!hasViewModelWithNotificationSupport)
            {
                return;
            }

            // Recording this item makes a later RemoveCurrentNotification skip the dequeue. The
            // close handler is chained directly, not through CallOnNotificationClosed.
            _currentlyShownNotificationArgs = notificationArgs;
            notificationArgs.OnNotificationClosed(OnCurrentNotificationClosed);

            var notificationViewModel = notificationArgs.NotificationViewModel;
            // Replaces whatever notification the view model showed, even a queued head, which
            // stays in the queue.
            SetNotificationViewModel(viewModelWithNotificationSupport, notificationViewModel);
        }

        public void ProcessNotificationStack()
        {
            if (!_enqueuedNotificationArgs.Any())
            {
                return;
            }

            // Only one notification is shown at a time; the flag clears when the shown one is
            // closed or dismissed.
            if (_notificationIsCurrentlyShown)
            {
                return;
            }

            INotificationSupport viewModelWithNotificationSupport;
            var hasViewModelWithNotificationSupport = TryGetCurrentViewModelWithNotificationSupport(out viewModelWithNotificationSupport);


            if (!hasViewModelWithNotificationSupport)
            {
                return;
            }

            // A current view model exists but does not implement INotificationSupport.
            if (viewModelWithNotificationSupport == null)
            {
                return;
            }

            // Chains the dequeue-on-close handler onto the head item before it is shown. The link
            // is added once per head item.
            CallOnNotificationClosed();

            var notificationArgs = _enqueuedNotificationArgs.Peek();

            if (!notificationArgs.IsValid)
            {
                // The notification was invalidated or removed
                RemoveFirstNotificationInQueue();
                // Recursion runs once per invalid head, and each call chains a handler onto the
                // new head. A queue holding only invalid items empties, and the first check then
                // returns.
                ProcessNotificationStack();
                return;
            }
            
            // Sets _notificationIsCurrentlyShown through SetNotificationViewModel when the
            // notification view model is non-null.
            SetNotificationInViewModel(notificationArgs, viewModelWithNotificationSupport);

            _currentlyShownNotificationArgs = notificationArgs;
        }

        void CallOnNotificationClosed()
        {
            var notificationArgs = GetCurrentNotificationArgs();
            // Reference comparison. The same head as last time already has its dequeue handler.
            if (notificationArgs == _closeHandlerAttachedArgs)
            {
                return;
            }
            _closeHandlerAttachedArgs = notificationArgs;
            // Each chained handler dequeues on close, so two links on one item would remove two
            // queue entries per button press.
            notificationArgs.OnNotificationClosed(OnCurrentNotificationClosed);
        }

        void SetNotificationInViewModel(EnqueueNotificationArgs notificationArgs, INotificationSupport viewModelWithNotificationSupport)
        {
            try
            {
                // Checks the queue, not the passed args. An empty queue assigns nothing, which
                // keeps the placeholder out of the view model.
                if (!_enqueuedNotificationArgs.Any())
                {
                    return;
                }

                var notificationViewModel = notificationArgs.NotificationViewModel;

                SetNotificationViewModel(viewModelWithNotificationSupport, notificationViewModel);

            } catch (Exception e) {
                Log.Exception(e);
            }
        }

        void SetNotificationViewModel(INotificationSupport viewModelWithNotificationSupport, CenteredNotificationViewModel notificationViewModel)
        {
            if (viewModelWithNotificationSupport == null)
            {
                return;
            }

            // A null notification view model clears the flag, which lets the service thread show
            // the next item.
            _notificationIsCurrentlyShown = notificationViewModel != null;
            viewModelWithNotificationSupport.NotificationViewModel = notificationViewModel;
        }


        bool TryGetCurrentViewModelWithNotificationSupport(out INotificationSupport viewModelWithNotificationSupport)
        {
            var currentViewModelMaybe = _navigationService.GetCurrentViewModelMaybe();
            // The Maybe value converts to false when there is no current view model.
            if (!currentViewModelMaybe)
            {
                viewModelWithNotificationSupport = null;
                return false;
            }

            var currentViewModel = currentViewModelMaybe.Object;
            // Returns true even when the current view model lacks INotificationSupport. The out
            // value is then null, and SetNotificationViewModel ignores it.
            viewModelWithNotificationSupport = currentViewModel as INotificationSupport;

            return true;
        }

        /// <summary>
        /// Chained onto shown items as their close handler. Both decisions end in
        /// DismissCurrentNotification, on the thread that runs the button command.
        /// </summary>
        void OnCurrentNotificationClosed(NotificationShownCallbackArgs callbackArgs)
        {
            DismissCurrentNotification();
        }

        public void DismissCurrentNotificationAsync()
        {
            // Returns at once; the removal runs later on a worker task.
            HandleCloseCurrentNotificationAsync();
        }

        /// <summary>
        /// Only flags the item, and hides the pop-up if it is the one shown. The item is dequeued
        /// later, when it reaches the head of the queue.
        /// </summary>
        public void DismissNotification(EnqueueNotificationArgs notificationToDismiss)
        {
            if (notificationToDismiss == null)
            {
                Log.Error("Cannot dismiss, notification is null");
                return;
            }

            // ProcessNotificationStack drops the flagged item when it reaches the head.
            notificationToDismiss.IsValid = false;

            INotificationSupport viewModelWithNotificationSupport;
            var hasViewModelWithNotificationSupport = TryGetCurrentViewModelWithNotificationSupport(out viewModelWithNotificationSupport);

            // Only the currently shown item is hidden; any other item just stays flagged.
            if (!hasViewModelWithNotificationSupport || notificationToDismiss != _currentlyShownNotificationArgs)
            {
                return;
            }

            // Clears the flag, so the next service-thread pass finds this invalid head, dequeues
            // it and moves on.
            SetNotificationViewModel(viewModelWithNotificationSupport, null);
        }

        void HandleCloseCurrentNotificationAsync()
        {
            Task.Run(() =>
            {
                DismissCurrentNotification();
            });
        }

        public void DismissCurrentNotification()
        {
            try {
                // Shares the lock with enqueueing and the service thread, so the head cannot
                // change during removal.
                System.Threading.Monitor.Enter(_lockObject);
                RemoveCurrentNotification();
            } catch (Exception e) {
                Log.Exception(e);
            } finally{
                System.Threading.Monitor.Exit(_lockObject);
            }
        }

        void RemoveCurrentNotification()
        {
            try {

                // Drops the queue head, which is assumed to be the shown item, unless an immediate
                // notification is shown. Dequeue throws on an empty queue; that exception is logged here.
                if (_currentlyShownNotificationArgs?.AppearanceMode != NotificationAppearanceMode.Immediately)
                {
                    RemoveFirstNotificationInQueue();
                }

                // The current view model is hidden only if it still supports notifications;
                // otherwise the queue change alone stands.
                INotificationSupport viewModelWithNotificationSupport;
                var hasViewModelWithNotificationSupport = TryGetCurrentViewModelWithNotificationSupport(out viewModelWithNotificationSupport);

                if (!hasViewModelWithNotificationSupport)
                {
                    return;
                }

                SetNotificationViewModel(viewModelWithNotificationSupport, null);
            } catch (Exception e) {
                Log.Exception(e);
                Log.Error("It seems like a popup was not dismissed correctly");
            } finally{
                // Cleared even when dequeueing or hiding failed, so the service thread does not
                // stay blocked.
                _notificationIsCurrentlyShown = false;
            }
        }

        void RemoveFirstNotificationInQueue()
        {
            // Throws InvalidOperationException on an empty queue. ProcessNotificationStack reaches
            // this only after a successful Peek.
            _enqueuedNotificationArgs.Dequeue();
        }

        #endregion

    }
}
