/*
 * How a view model was reached: a normal push, a modal push, a cleared stack, or a modal in a new
 * root.
 */
namespace Telravio.Core.Navigation
{
    public enum NavigationMode
    {
        None,   
        Normal,
        Modal,
        ClearStack,
        InterruptAsModalInNewRoot
    }
}
