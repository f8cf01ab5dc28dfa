/*
 * Lists the app lifecycle states, where None is the default value.
 */
namespace Telravio.Platform.Types
{
    public enum ApplicationState
    {
        None,

        Foreground,

        Background
    }
}
