/*
 * Kind of service thread; None is the default and Infinite is the only other member.
 */
namespace Telravio.Core.Types
{
    public enum ServiceThreadType
    {
        None,
        Infinite
    }
}
