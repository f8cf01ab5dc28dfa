/*
 * Navigation arguments with optional module and lesson ids; either may be null, and both are set
 * once by the constructor.
 */
using Telravio.Core.Navigation;

namespace GalneNix.Models.Navigation
{
    public class LessonNavigationArgs : BaseNavigationArgs
    {
        public int? ModuleId { get; private set; }

        public int? LessonId { get; private set; }

        public LessonNavigationArgs(int? moduleID, int? lessonID)
        {
            ModuleId = moduleID;
            LessonId = lessonID;
        }
    }
}
