/*
 * Network connectivity states; None is the zero default, distinct from NotConnected.
 */
namespace GalneNix.Enums
{
    public enum ConnectivityState
    {
        None,
        NotConnected,
        Connected
    }
}
