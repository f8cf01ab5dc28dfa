/*
 * Navigates between view models by creating their pages, driving platform navigation and keeping
 * its own stack of NavigationItem records in step. Navigate and NavigateModal resolve a page
 * through the resolver service, apply toolbar and wrapping options, and show the page through
 * IPlatformNavigation. They then record the item and call NavigatedTo on view models that
 * implement INavigateable. Back operations and the platform's popped event remove the top item and
 * notify the item that becomes current. Items opened normally while a modal is on top are kept on
 * a side stack and moved back once the modal leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;

namespace Telravio.Core.Navigation
{
	public class NavigationService<TViewModel, TPage> : INavigationService<TViewModel>
	{
		private readonly IPlatformNavigationEventProvider _platformNavigationEventProvider;
		private readonly IResolveViewForViewModelService _resolveViewForViewModelService;

		/// <summary>
		/// Holds items navigated to normally while a modal item was on top of NavigationStack. They
		/// stay off the main stack so the modal remains current, and they move back one at a time
		/// as the modal is removed.
		/// </summary>
		private readonly Stack<NavigationItem<TViewModel>> _elementsNavigatedToWhileModalElementOnTop =
			new Stack<NavigationItem<TViewModel>>();

		/// <summary>
		/// Set by Navigate to the page that was shown, after any wrapping in a navigation root;
		/// NavigateModal does not update it.
		/// </summary>
		public object PageToNavigated { get; set; }

		public IPlatformNavigation<TPage, TViewModel> NavigationOnPlatform { get; set; }

		public Stack<NavigationItem<TViewModel>> NavigationStack { get; private set; }

		public event EventHandler<TViewModel> OnCurrentViewModelChanged;

		public NavigationService(
			IPlatformNavigation<TPage, TViewModel> navigationOnPlatform,
			IPlatformNavigationEventProvider platformNavigationEventProvider,
			IResolveViewForViewModelService resolveViewForViewModelService)
		{
			_resolveViewForViewModelService = resolveViewForViewModelService;
			_platformNavigationEventProvider = platformNavigationEventProvider;
			NavigationStack = new Stack<NavigationItem<TViewModel>>();
			NavigationOnPlatform = navigationOnPlatform;
			// Subscribing here means platform pops are tracked from the moment the service exists;
			// with a null provider, the stack changes only through this class's own methods.
			InitPlatformNavigationEventProvider();
		}

		private void InitPlatformNavigationEventProvider()
		{
			if (_platformNavigationEventProvider == null)
			{
				return;
			}

			_platformNavigationEventProvider.NavigationPushed += OnPlatformNavigationPushed;
			_platformNavigationEventProvider.NavigationPopped += OnPlatformNavigationPopped;
		}

		private void OnPlatformNavigationPushed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// When the platform pops a page, the current item gets NavigateFrom and is removed, and
		/// the new top item is told NavigatedTo only when its argument or its payload is null.
		/// Items added through Navigate qualify, because Navigate clears the payload afterwards.
		/// Modal items that were given a payload keep it and are not notified again.
		/// </summary>
		public void OnPlatformNavigationPopped(object sender, EventArgs e)
		{
			HandleOnNavigatedFrom();

			HandleRemoveCurrentNavigationItemAsItIsNavigatedFrom();

			var maybeItem = GetCurrentNavigationStackItemMaybe();

			if (!maybeItem)
			{
				return;
			}

			var item = maybeItem.Object;

			if ((item.NavigationArg == null) || (item.NavigationArg.Payload == null))
			{
				NotifNewItemOnTopOfStackAboutNavigateTo();
			}
		}

		private void HandleRemoveCurrentNavigationItemAsItIsNavigatedFrom()
		{
			RemoveLastNavigationItemFromNavigationStack();

			// if top of stack item arrived while modal was on top, add it back on stack
			// as modal is no longer on top
			var backFromModal = _elementsNavigatedToWhileModalElementOnTop.Any();
			var maybeStackItem = GetCurrentNavigationStackItemMaybe();
			var modalIsCurrentNavigationItem = maybeStackItem.IsValid && (maybeStackItem.Object.NavigationArg != null) && maybeStackItem.Object.NavigationArg.IsNavigationModeModal();
			// Example: the stack holds A (normal) and M (modal), with B parked. Popping M leaves A
			// on top, which is not modal, so B is pushed back and the stack becomes A, B. Only the
			// most recently parked item returns per call.
			if (backFromModal && !modalIsCurrentNavigationItem)
			{
				var itemArrivedWhileModalWasOnTop = _elementsNavigatedToWhileModalElementOnTop.Pop();
				NavigationStack.Push(itemArrivedWhileModalWasOnTop);
			}
		}

		private void NotifNewItemOnTopOfStackAboutNavigateTo()
		{
			// it can be that the itemToBePushed was really never removed
			// in this case OnPlatformNavigationPopped was not called
			// so let the new itemToBePushed know that it's OnNavigateTo is triggered again
			// as it is back on top of the stack
			if (!NavigationStack.Any())
			{
				return;
			}

			var maybeItemItemOnTopOfStack = GetCurrentNavigationStackItemMaybe();
			if (!maybeItemItemOnTopOfStack)
			{
				return;
			}

			var itemViewModel = maybeItemItemOnTopOfStack.Object.ViewModel;
			var emptyNavigationArgs = MakeSureNavigationArgIsValid(null);

			// special case: user tapped back button on platform directly without going through navigation service
			// his means we do not know that we are going to navigate back...
			emptyNavigationArgs.IsInvokedByPlatform = true;
			HandleOnNavigateTo(itemViewModel, emptyNavigationArgs);
		}

		private void HandleNavigateOnPlatform(TViewModel viewModel, BaseNavigationArgs navigationArgs)
		{
			var pageToNavigateTo = _resolveViewForViewModelService.CreateForViewModel<TPage, TViewModel>(viewModel);
			// This runs before Navigate fills in a missing argument, so a null argument skips
			// toolbar processing and wrapping.
			pageToNavigateTo = ProcessNavigationArgs(navigationArgs, pageToNavigateTo);
			PageToNavigated = pageToNavigateTo;
			NavigateOnPlatform((TPage)pageToNavigateTo, viewModel);
		}

		private object ProcessNavigationArgs(BaseNavigationArgs navigationArgs, object pageToNavigateTo)
		{
			if (navigationArgs == null)
			{
				return pageToNavigateTo;
			}

			// The toolbar is applied to the bare page before any wrapping. The wrapped result must
			// still be castable to TPage, because NavigateOnPlatform casts it back.
			NavigationOnPlatform.ProcessToolbarItemForPage(navigationArgs.ToolbarItem, (TPage)pageToNavigateTo);

			switch (navigationArgs.NavigationFeature)
			{
				case NavigationFeature.Navigator:
					pageToNavigateTo = NavigationOnPlatform.WrapPageInNavigationRoot((TPage)pageToNavigateTo);
					break;
			}
			return pageToNavigateTo;
		}

		/// <summary>
		/// View models that do not implement INavigateable are skipped silently. The argument is
		/// passed as given, so it can be null when BackAsync(args) or BackModal(args) receives
		/// null.
		/// </summary>
		private static void HandleOnNavigateTo(TViewModel viewModel, BaseNavigationArgs navigateArg)
		{
			if (!(viewModel is INavigateable))
			{
				return;
			}
			(viewModel as INavigateable).NavigatedTo(navigateArg);
		}

		private void ResetNavigationArgAfterNavigateableViewModelProcessedIt()
		{
			var maybeItem = GetCurrentNavigationStackItemMaybe();
			if (!maybeItem)
			{
				return;
			}

			var navigationArg = maybeItem.Object.NavigationArg;
			if (navigationArg == null)
			{
				return;
			}
			// Clears the payload on whatever item is now on top of NavigationStack. When the new
			// item was parked behind a modal, that top item is the modal itself.
			navigationArg.Payload = null;
		}

		public void Navigate(TViewModel viewModel)
		{
			Navigate(viewModel, null);
		}

		public void Navigate(TViewModel viewModel, BaseNavigationArgs navigationArg)
		{
			// Steps run in a fixed order: show the page, record the item, call NavigatedTo, clear
			// the payload, then raise OnCurrentViewModelChanged. A non-null argument object from
			// the caller is changed in place.
			HandleNavigateOnPlatform(viewModel, navigationArg);

			navigationArg = MakeSureNavigationArgIsValid(navigationArg);

			// when only using Navigate method, nav mode is normal.
			navigationArg.NavigationMode = NavigationMode.Normal;
			HandleNavigationItemFromViewModel(viewModel, navigationArg);

			// finally call from base
			HandleOnNavigateTo(viewModel, navigationArg);

			ResetNavigationArgAfterNavigateableViewModelProcessedIt();

			NotifyCurrentViewModelChanged();
		}

		private static BaseNavigationArgs MakeSureNavigationArgIsValid(BaseNavigationArgs navigationArg)
		{
			if (navigationArg == null)
			{
				navigationArg = new BaseNavigationArgsBuilder().BuildBase();
			}

			return navigationArg;
		}

		private void HandleNavigationItemFromViewModel(TViewModel viewModel, BaseNavigationArgs navigationArg)
		{
			var navigationItem = new NavigationItemBuilder<TViewModel>()
				.WithViewModel(viewModel)
				.WithNavigationArg(navigationArg)
				.Build();
			AddToNavigationStack(navigationItem);
		}

		/// <summary>
		/// Adds an item without a NavigationArg. If that item later becomes the top item,
		/// GetNavigationModeUsedToNavigateToCurrentViewModel logs an error and reports no mode.
		/// </summary>
		public void AddToNavigationStack(TViewModel viewModel)
		{
			var navigationItem = new NavigationItemBuilder<TViewModel>()
				.WithViewModel(viewModel)
				.Build();

			AddToNavigationStack(navigationItem);
		}

		public void AddToNavigationStack(NavigationItem<TViewModel> navigationItem)
		{
			var maybeNavigationMode = GetNavigationModeUsedToNavigateToCurrentViewModel();

			var navigationMode = maybeNavigationMode.Object;
			// Example: the top item M has mode Modal and a Normal item B arrives, so B goes to the
			// side stack and M stays on top. An item without a NavigationArg counts as neither
			// modal nor normal here, so it is always pushed onto NavigationStack.
			var modalWasOnTopWhileNavigatingToThisViewModel = maybeNavigationMode.IsValid && (navigationMode == NavigationMode.Modal);

			var itemToBeAdded = navigationItem.NavigationArg;
			var isNotModal = (itemToBeAdded != null) && !itemToBeAdded.IsNavigationModeModal();

			if (modalWasOnTopWhileNavigatingToThisViewModel && isNotModal)
			{
				_elementsNavigatedToWhileModalElementOnTop.Push(navigationItem);
				return;
			}

			NavigationStack.Push(navigationItem);
		}

		public void NavigateModal(TViewModel viewModel)
		{
			NavigateModal(viewModel, null);
		}

		/// <summary>
		/// Follows the same order as Navigate, but the mode is forced to Modal, the payload is
		/// kept, and OnCurrentViewModelChanged is not raised.
		/// </summary>
		public void NavigateModal(TViewModel viewModel, BaseNavigationArgs navigateArg)
		{
			HandleNavigateModal(viewModel, navigateArg);

			navigateArg = MakeSureNavigationArgIsValid(navigateArg);
			navigateArg.NavigationMode = NavigationMode.Modal;
			HandleNavigationItemFromViewModel(viewModel, navigateArg);

			// finally call from up
			HandleOnNavigateTo(viewModel, navigateArg);
		}

		private void HandleNavigateModal(TViewModel viewModel, BaseNavigationArgs navigateArgs)
		{
			var page = _resolveViewForViewModelService.CreateForViewModel<TPage, TViewModel>(viewModel);
			page = ProcessNavigationArgs(navigateArgs, page);

			NavigateOnPlatform((TPage)page, viewModel, true);
		}

		public virtual void NavigateOnPlatform(TPage page, TViewModel vm, bool modal = false)
		{
			// The view model is bound to the page before the platform shows it.
			NavigationOnPlatform.ProcessBindingContext(page, vm);
			if (modal)
			{
				NavigationOnPlatform.NavigateModalAsync(page);
			}
			else
			{
				NavigationOnPlatform.NavigateAsync(page);
			}
		}


		public virtual async Task BackAsync()
		{
			// NavigateFrom runs before the platform goes back. NavigationStack is not popped here;
			// removal happens in OnPlatformNavigationPopped or BackModal, so the change event
			// reports whichever item is on top once the platform call completes.
			HandleOnNavigatedFrom();

			await NavigationOnPlatform.Back();

			NotifyCurrentViewModelChanged();
		}

		private void NotifyCurrentViewModelChanged()
		{
			var maybeViewModel = GetCurrentViewModelMaybe();
			if (!maybeViewModel)
			{
				return;
			}
			OnNotifyCurrentViewModelChanged(maybeViewModel.Object);
		}

		/// <summary>
		/// The new top item receives args through NavigatedTo, and OnCurrentViewModelChanged fires
		/// twice: once inside BackAsync() and again here.
		/// </summary>
		public virtual async Task BackAsync(BaseNavigationArgs args)
		{
			await BackAsync();
			HandleNavigateToAfterNavigatingBack(args);
			NotifyCurrentViewModelChanged();
		}

		private void HandleNavigateToAfterNavigatingBack(BaseNavigationArgs args)
		{
			var maybeCurrentItem = GetCurrentNavigationStackItemMaybe();
			if (!maybeCurrentItem)
			{
				return;
			}
			HandleOnNavigateTo(maybeCurrentItem.Object.ViewModel, args);
		}

		/// <summary>
		/// Returns a Maybe not marked valid when the stack is empty; otherwise it returns the top
		/// item without removing it.
		/// </summary>
		private Maybe<NavigationItem<TViewModel>> GetCurrentNavigationStackItemMaybe()
		{
			if (!NavigationStack.Any())
			{
				return new MaybeBuilder<NavigationItem<TViewModel>>().Build();
			}
			return
				new MaybeBuilder<NavigationItem<TViewModel>>().WithIsValid(true)
					.WithWrappedObject(NavigationStack.Peek())
					.Build();
		}

		public Maybe<TViewModel> GetCurrentViewModelMaybe()
		{
			if (!NavigationStack.Any())
			{
				return new MaybeBuilder<TViewModel>().Build();
			}
			var item = NavigationStack.Peek();

			return new MaybeBuilder<TViewModel>().WithIsValid(true)
				.WithWrappedObject(item.ViewModel)
				.Build();
		}

		/// <summary>
		/// Reports no mode both for an empty stack and for a top item that lacks a NavigationArg;
		/// only the second case logs an error.
		/// </summary>
		public Maybe<NavigationMode> GetNavigationModeUsedToNavigateToCurrentViewModel()
		{
			var maybeItem = GetCurrentNavigationStackItemMaybe();
			if (!maybeItem)
			{
				return new MaybeBuilder<NavigationMode>().Build();
			}

			var navArg = maybeItem.Object.NavigationArg;
			if (navArg == null)
			{
				Log.Error("Cannot resolve navigation mode as NavigationArgs are not set, but have to be");
				return new MaybeBuilder<NavigationMode>().Build();
			}

			var navigationMode = navArg.NavigationMode;
			return new MaybeBuilder<NavigationMode>().WithIsValid(true).WithWrappedObject(navigationMode).Build();
		}

		private void HandleOnNavigatedFrom()
		{
			if (!NavigationStack.Any())
			{
				return;
			}

			// A Stack<T> enumerates from the top, so First() is the current item, the same one
			// Peek() returns.
			if (!(NavigationStack.First().ViewModel is INavigateable))
			{
				return;
			}
			(NavigationStack.First().ViewModel as INavigateable).NavigateFrom(null);
		}

		private void OnNotifyCurrentViewModelChanged(TViewModel viewModel)
		{
			if (OnCurrentViewModelChanged == null)
			{
				return;
			}
			OnCurrentViewModelChanged(this, viewModel);
		}

		private void RemoveLastNavigationItemFromNavigationStack()
		{
			if (!NavigationStack.Any())
			{
				return;
			}
			NavigationStack.Pop();
		}


		public virtual async Task BackModal()
		{
			// Unlike BackAsync, this removes the item and restores any parked item before the
			// platform closes the modal, and it does not call NavigateFrom.
			HandleRemoveCurrentNavigationItemAsItIsNavigatedFrom();

			await NavigationOnPlatform.BackModal();

			NotifyCurrentViewModelChanged();
		}

		/// <summary>
		/// As with BackAsync(args), OnCurrentViewModelChanged is raised twice: once inside
		/// BackModal() and again here.
		/// </summary>
		public virtual async Task BackModal(BaseNavigationArgs args)
		{
			await BackModal();
			HandleNavigateToAfterNavigatingBack(args);
			NotifyCurrentViewModelChanged();
		}
	}
}
