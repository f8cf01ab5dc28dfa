/*
 * App life-cycle events: start, sleep, resume and initialized, plus None.
 */
namespace GalneNix.Enums
{
    public enum LifeCycleEvent
    {
        None,
        Start,
        Sleep,
        Resume,
        Initialized
    }
}
