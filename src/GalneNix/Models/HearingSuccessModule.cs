/*
 * Value type describing one module of the hearing success program: a title, an index, two
 * assignment groups, a quiz group and a prefitting flag. RemoveItemsWithFilter narrows both
 * assignment groups with one predicate and leaves the quiz group untouched.
 */
namespace GalneNix.Models
{
    using Telravio.Core.Logging;

    using System;

    public struct HearingSuccessModule
    {
        public string Title
        {
            get;
            private set;
        }

        public int Index
        {
            get;
            private set;
        }

        public bool IsPrefittingModule
        {
            get;
            private set;
        }

        public HearingSuccessModuleItem<Assignment> HearingLessonsItem
        {
            get;
            private set;
        }

        public HearingSuccessModuleItem<Assignment> EducationalLessonsItem
        {
            get;
            private set;
        }

        /// <summary>
        /// The quiz group holds untyped sub-items, so the assignment filter cannot apply to it.
        /// </summary>
        public HearingSuccessModuleItem<Object> QuizeItem
        {
            get;
            private set;
        }

        public HearingSuccessModule(
            string title,
            int index,
            HearingSuccessModuleItem<Assignment> hearingLessonsItem,
            HearingSuccessModuleItem<Assignment> educationalLessonsItem,
            HearingSuccessModuleItem<Object> quizesItem,
            bool isPrefittingModule = false) : this()
        {
            this.Title = title;
            this.Index = index;
            this.HearingLessonsItem = hearingLessonsItem;
            this.EducationalLessonsItem = educationalLessonsItem;
            this.QuizeItem = quizesItem;
            this.IsPrefittingModule = isPrefittingModule;
        }

        /// <summary>
        /// Because this is a struct, the narrowing affects only the copy it is called on; call it
        /// on a variable, not on a copy returned by a property or indexer, or the result is lost.
        /// </summary>
        public void RemoveItemsWithFilter(Func<Assignment, bool> filterAction)
        {
            // The item is also a struct, and its method returns the filtered copy, which must be
            // assigned back here.
            this.HearingLessonsItem = this.HearingLessonsItem.RemoveItemsWithFilter(filterAction);
            this.EducationalLessonsItem = this.EducationalLessonsItem.RemoveItemsWithFilter(filterAction);
        }
    }
}
