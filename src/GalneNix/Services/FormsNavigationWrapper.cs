/*
 * Wraps Xamarin.Forms navigation behind a platform-neutral interface. A page is wrapped in a
 * NavigationPage with a white bar and the app's primary color. SetCurrentNavigation stores that
 * page and its INavigation, hooks the event wrapper to it and raises NavigationPageChanged. Push,
 * modal push, back, modal back and the top-page lookup all go through the stored INavigation, so
 * SetCurrentNavigation has to run first.
 */
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using Telravio.Core.Patterns;
using Xamarin.Forms;
using System;
using Telravio.Core.Patterns.Builder;

namespace GalneNix.Services
{
    public class FormsNavigationWrapper
        : IPlatformNavigation<Page, PropertyChangedHandlerBase>
        , IPlatformNavigationProvider
    {
        NavigationPage _navigationPage;
        INavigation _navigation;
        readonly IFormsNavigationEventWrapper _formsNavigationEventWrapper;

        INavigation _previousNavigationToBeRestoredAfterModalNavigation;

        public event EventHandler<Page> NavigationPageChanged;

        public FormsNavigationWrapper(IFormsNavigationEventWrapper formsNavigationEventWrapper)
        {
            _formsNavigationEventWrapper = formsNavigationEventWrapper;
        }

        /// <summary>
        /// Wrapping always produces a NavigationPage, so the cast holds; the NavigationPage
        /// overload then does the setup.
        /// </summary>
        public void SetCurrentNavigation(Page pageToBeWrappedByNavigationPage)
        {

            var navigationRoot = WrapPageInNavigationRoot(pageToBeWrappedByNavigationPage);
            var page = (NavigationPage)navigationRoot;

            SetCurrentNavigation(page);
        }

        public NavigationPage GetCurrentNavigationPage()
        {
            return _navigationPage;
        }

	    public object WrapPageInNavigationRoot(Page pageToBeWrappedByNavigationPage)
	    {
		    return WrapPageInNavigationRoot_Static(pageToBeWrappedByNavigationPage);
	    }
		
        /// <summary>
        /// The bar text color comes from the app resources under PrimaryAppColor, and that entry
        /// has to hold a Color for the cast to succeed.
        /// </summary>
        public static object WrapPageInNavigationRoot_Static(Page pageToBeWrappedByNavigationPage)
        {
            return new NavigationPage(pageToBeWrappedByNavigationPage)
            {
                BarBackgroundColor = Color.White,
				BarTextColor = (Color)App.Instance.Resources["PrimaryAppColor"]
            };
        }

        /// <summary>
        /// A null argument adds nothing. Otherwise one toolbar item is appended with the given
        /// title, no icon, the Activated action, the default order and priority 0.
        /// </summary>
        public void ProcessToolbarItemForPage(ToolbarArgs toolbarArgs, Page page)
        {
            if (toolbarArgs == null)
            {
                return;
            }

            page.ToolbarItems.Add(
                new ToolbarItem(
                    toolbarArgs.Title,
                    string.Empty,
                    toolbarArgs.Activated,
                    ToolbarItemOrder.Default,
                    0
                )
            );
        }

        public void SetCurrentNavigation(NavigationPage navigationPage)
        {
            if (navigationPage == null)
            {
                Log.Error("Navigation page is not valid");
                return;
            }

            // Events from the new page reach the wrapper from here on, and handlers attached to an
            // earlier page are never detached.
            _formsNavigationEventWrapper.SetupFromNavigationPage(navigationPage);
            _navigationPage = navigationPage;
            _navigation = navigationPage.Navigation;
            OnNavigationPageChanged(_navigationPage);
        }

        public Task NavigateAsync(Page page)
        {
            // Before any navigation page is set, a push is logged and skipped with a completed
            // task instead of throwing.
            if (_navigation == null)
            {
                Log.Error("Cannot navigate, navigation object not set (yet)");
                return Task.FromResult(0);
            }

            return _navigation.PushAsync(page);
        }

        public Task NavigateModalAsync(Page page)
        {
            // Unlike NavigateAsync this has no null guard, so SetCurrentNavigation must already
            // have run.
            return _navigation.PushModalAsync(page);
        }

        public void ProcessBindingContext(Page page, PropertyChangedHandlerBase viewModel)
        {
            page.BindingContext = viewModel;
        }

        public Task Back()
        {
            // An empty stack logs a warning and returns an already completed task instead of
            // popping.
            if (!_navigation.NavigationStack.Any())
            {
                Log.Warning("Cannot navigate back");
                return Task.Delay(0);
            }
            return _navigation.PopAsync();
        }

        public Task BackModal()
        {
            if (!_navigation.ModalStack.Any())
            {
                Log.Warning("Cannot navigate back modal");
                return Task.Delay(0);
            }

            return _navigation.PopModalAsync();

        }

        /// <summary>
        /// Returns the last entry of the navigation stack, which is the top page rather than the
        /// root page.
        /// </summary>
        public Maybe<Page> CurrentPageOnNavigationStack()
        {
            // An empty stack gives a non-valid Maybe.
            var navigationStack = _navigation.NavigationStack;

            if (!navigationStack.Any())
            {
                return Maybe<Page>.CreateNonValid();
            }

            return new MaybeBuilder<Page>()
                .WithWrappedObject(navigationStack.Last())
                .WithIsValid(true)
                .Build();
        }

        void OnNavigationPageChanged(Page navigationPage)
        {
            if (NavigationPageChanged == null)
            {
                return;
            }

            NavigationPageChanged(this, navigationPage);
        }


    }
}
