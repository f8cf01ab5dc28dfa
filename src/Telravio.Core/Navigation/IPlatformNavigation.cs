/*
 * Platform side of navigation, working on concrete pages. It pushes and pops pages normally or
 * modally, binds a view model to a page, wraps a page in a navigation root, applies ToolbarArgs to
 * a page, and returns the top page as a Maybe.
 */
using System.Threading.Tasks;
using Telravio.Core.MVVM;
using Telravio.Core.Patterns;

namespace Telravio.Core.Navigation
{
    public interface IPlatformNavigation<TPage,TViewModel>
    {
        Task NavigateAsync(TPage page);
        Task NavigateModalAsync(TPage page);
        void ProcessBindingContext(TPage page, TViewModel viewModel);
        Task Back();
        Task BackModal();
        Maybe<TPage> CurrentPageOnNavigationStack();
        object WrapPageInNavigationRoot(TPage pageToBeWrappedByNavigationPage);
        void ProcessToolbarItemForPage(ToolbarArgs toolbarArgs,TPage page);
    }
}
