/*
 * Named navigation features; None is the zero value and the default.
 */
namespace Telravio.Core.Navigation
{
    public enum NavigationFeature
    {
        None,
        Navigator,
        All,
        DeepNavigation,
        GalneNix,
        ModalFlow,
        NoToolbarMenuControl,
        Toolbar
    }
}
