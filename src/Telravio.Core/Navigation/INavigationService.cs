/*
 * Navigation contract keyed on view models rather than pages. It pushes normally or modally with
 * optional arguments, goes back asynchronously, exposes the current view model and the
 * NavigationMode that reached it as Maybe values, and raises OnCurrentViewModelChanged with the
 * new current view model. PageToNavigated holds a page as an untyped object.
 */
using System;
using System.Threading.Tasks;
using Telravio.Core.Patterns;

namespace Telravio.Core.Navigation
{
    public interface INavigationService<TViewModel> 
    {
        object PageToNavigated { get; set; }
        void AddToNavigationStack(TViewModel viewModel);
        void Navigate(TViewModel viewModel);
        void Navigate(TViewModel viewModel, BaseNavigationArgs navigationArg);
        void NavigateModal(TViewModel viewModel);
        void NavigateModal(TViewModel viewModel, BaseNavigationArgs navigateArg);
        Task BackAsync();
        Task BackAsync(BaseNavigationArgs navigateArgs);
        Task BackModal();
        Task BackModal(BaseNavigationArgs navigateArgs);
        Maybe<TViewModel> GetCurrentViewModelMaybe();

        event EventHandler<TViewModel> OnCurrentViewModelChanged;
        
        Maybe<NavigationMode> GetNavigationModeUsedToNavigateToCurrentViewModel();


    }
}
