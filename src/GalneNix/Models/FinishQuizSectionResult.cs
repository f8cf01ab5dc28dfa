/*
 * Immutable value carrying the status reported when a quiz section finishes; the status can only
 * be set through the constructor.
 */
namespace GalneNix.Models
{
    using GalneNix.Enums;

    public struct FinishQuizSectionResult
    {
        public FinishedQuizSectionStatus SectionStatus
        {
            get;
            private set;
        }

        public FinishQuizSectionResult(FinishedQuizSectionStatus sectionStatus) : this()
        {
            this.SectionStatus = sectionStatus;
        }
    }
}
