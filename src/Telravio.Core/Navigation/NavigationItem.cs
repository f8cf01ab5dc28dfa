/*
 * Pairs a view model, fixed at construction, with navigation arguments that can be set or replaced
 * later.
 */
namespace Telravio.Core.Navigation
{
    public class NavigationItem<TViewModel>
    {
        public TViewModel ViewModel { get; private set; }
        public BaseNavigationArgs NavigationArg { get; set; }

        public NavigationItem(TViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public override string ToString()
        {
            // String concatenation turns a null member into an empty string after its label.
            return "ViewModel: " + ViewModel + " NavigationArg: " + NavigationArg;
        }
    }
}
