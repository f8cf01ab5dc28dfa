/*
 * Builds LessonNavigationArgs from an optional module id and an optional lesson id, passed in that
 * order.
 */
using GalneNix.Models.Navigation;

namespace GalneNix.Builder
{

    // ReSharper disable InconsistentNaming
    public class LessonNavigationArgsBuilder
    // ReSharper restore InconsistentNaming
    {
        #region Private Members
        /// <summary>
        /// Both ids stay null unless set, and the With methods accept null too, so either id can be
        /// left out.
        /// </summary>
        private int? _moduleId;
        private int? _lessonId;
        #endregion

        #region Public Methods

        public LessonNavigationArgs Build()
        {
            return new LessonNavigationArgs(_moduleId, _lessonId);
        }

        public LessonNavigationArgsBuilder WithModuleID(int? moduleID)
        {
            _moduleId = moduleID;
            return this;
        }

        public LessonNavigationArgsBuilder WithLessonID(int? lessonID)
        {
            _lessonId = lessonID;
            return this;
        }
        #endregion
    }
}
