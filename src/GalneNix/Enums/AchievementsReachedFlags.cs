/*
 * Bit flags, so reached achievements combine; for example, Newby | Advanced is 5.
 */
using System;

namespace GalneNix.Enums
{
    [Flags]
    public enum AchievementsReachedFlags
    {
        None = 0,
        Newby = 1,
        Beginner = 2,
        Advanced = 4,
        Professional = 8,
        Expert = 16
    }
}
