/*
 * Builds a NavigationItem<TViewModel> by passing the stored view model to its constructor, then
 * setting NavigationArg through an object initializer.
 */
using Telravio.Core.Navigation;

namespace Telravio.Core.Builder
{
    public class NavigationItemBuilder<TViewModel>
    {
        private TViewModel _viewModel;
        private BaseNavigationArgs _navigationArg;

        /// <summary>
        /// If WithViewModel was never called, the constructor receives default(TViewModel), which
        /// is null for reference types. An unset argument stays null.
        /// </summary>
        public NavigationItem<TViewModel> Build()
        {
            return new NavigationItem<TViewModel>(_viewModel)
            {
                NavigationArg = _navigationArg
            };
        }

        public NavigationItemBuilder<TViewModel> WithViewModel(TViewModel viewModel)
        {
            _viewModel = viewModel;
            return this;
        }

        public NavigationItemBuilder<TViewModel> WithNavigationArg(BaseNavigationArgs navigationArg)
        {
            _navigationArg = navigationArg;
            return this;
        }
    }
}
