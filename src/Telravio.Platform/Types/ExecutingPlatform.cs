/*
 * Lists the platforms the code can run on, where None is the default value.
 */
namespace Telravio.Platform.Types
{
    public enum ExecutingPlatform
    {
        None,

        iOS,

        Android
    }
}
