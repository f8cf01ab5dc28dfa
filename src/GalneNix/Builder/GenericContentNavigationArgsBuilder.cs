/*
 * Builds GenericContentNavigationArgs from a lesson category and a flag that turns off video
 * tracking; the flag is false unless set.
 */
using GalneNix.Models.Navigation;
using GalneNix.Services;

namespace GalneNix.Builder
{
    public class GenericContentNavigationArgsBuilder
    {
        bool _deactivate;
        LessonCategory _lessonCategory;

        public GenericContentNavigationArgsBuilder WithLessonCategory(LessonCategory lessonCategory)
        {
            _lessonCategory = lessonCategory;
            return this;
        }

        public GenericContentNavigationArgsBuilder WithDeactivateVideoTracking(bool deactivate)
        {
            _deactivate = deactivate;
            return this;
        }


        public GenericContentNavigationArgs Build()
        {
            // The category comes first and keeps its default value if WithLessonCategory was never
            // called.
            return new GenericContentNavigationArgs(_lessonCategory, _deactivate);
        }
    }
}
