/*
 * Lets a view model react when navigation arrives at it or leaves it, receiving the navigation
 * arguments either way.
 */
namespace Telravio.Core.Navigation
{
    public interface INavigateable
    {
        void NavigatedTo(BaseNavigationArgs arg);
        void NavigateFrom(BaseNavigationArgs arg);
    }
}
