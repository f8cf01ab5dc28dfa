/*
 * Navigation arguments for a lesson category plus a flag that turns off video tracking; the
 * category is also stored as the base Payload, so code reading Payload gets it too.
 */
using Telravio.Core.Navigation;
using GalneNix.Services;

namespace GalneNix.Models.Navigation
{
    public class GenericContentNavigationArgs : BaseNavigationArgs
    {
        public LessonCategory LessonCategory { get; private set; }

        public bool DeactivateVideoTracking { get; private set; }

        public GenericContentNavigationArgs(LessonCategory lessonCategory, bool deactivateVideoTracking)
        {
            LessonCategory = lessonCategory;
            DeactivateVideoTracking = deactivateVideoTracking;
            Payload = lessonCategory;
        }
    }
}
