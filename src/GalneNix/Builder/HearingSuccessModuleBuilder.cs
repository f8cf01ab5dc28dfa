/*
 * Builds a HearingSuccessModule from a title, an index, a prefitting flag and three titled groups:
 * hearing lessons, educational lessons and quizzes. The With calls only store the titles and
 * sequences. Build turns each title and sequence pair into a HearingSuccessModuleItem through
 * HearingSuccessModuleItemBuilder, then passes the three items to the module constructor. The two
 * lesson groups hold Assignment values, while the quiz group is typed as object.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class HearingSuccessModuleBuilder
    {
        #region Private Members
        private bool _isPrefittingModule;
        private string _hearingLessonsTitle;
        /// <summary>
        /// Kept as given, so a lazy sequence is not enumerated here; it stays null when
        /// WithHearingLessons was never called.
        /// </summary>
        private IEnumerable<Assignment> _hearingLessons;

        private string _educationalLessonstTitle;
        private IEnumerable<Assignment> _educationalLessons;

        private string _quizesTitle;
        private IEnumerable<object> _quizes;

        private string _title;
        /// <summary>
        /// Passed through unchanged; 0 when WithIndex is not called.
        /// </summary>
        private int _index;
        #endregion

        #region Public Methods

        /// <summary>
        /// Each call makes three new item builders, so every module from this builder gets its own
        /// item objects while sharing the stored sequences.
        /// </summary>
        public HearingSuccessModule Build()
        {
            var hearingLessons = new HearingSuccessModuleItemBuilder<Assignment>()
                                    .WithTitle(_hearingLessonsTitle)
                                    .WithSubItems(_hearingLessons)
                                    .Build();

            var educationalLessons = new HearingSuccessModuleItemBuilder<Assignment>()
                                        .WithTitle(_educationalLessonstTitle)
                                        .WithSubItems(_educationalLessons)
                                        .Build();

            var quizes = new HearingSuccessModuleItemBuilder<object>()
                            .WithTitle(_quizesTitle)
                            .WithSubItems(_quizes)
                            .Build();

            // The items go in the order hearing lessons, educational lessons, quizzes, after the
            // title and index and before the prefitting flag.
            return new HearingSuccessModule(_title, _index, hearingLessons, educationalLessons, quizes, _isPrefittingModule);
        }


        public HearingSuccessModuleBuilder WithHearingLessonsTitle(string hearingLessonsTitle)
        {
            _hearingLessonsTitle = hearingLessonsTitle;
            return this;
        }

        public HearingSuccessModuleBuilder WithHearingLessons(IEnumerable<Assignment> hearingLessons)
        {
            _hearingLessons = hearingLessons;
            return this;
        }

        public HearingSuccessModuleBuilder WithEducationalLessonsTitle(string educationalLessonstTitle)
        {
            _educationalLessonstTitle = educationalLessonstTitle;
            return this;
        }

        public HearingSuccessModuleBuilder WithEducationalLessons(IEnumerable<Assignment> educationalLessons)
        {
            _educationalLessons = educationalLessons;
            return this;
        }

        public HearingSuccessModuleBuilder WithQuizesTitle(string quizesTitle)
        {
            _quizesTitle = quizesTitle;
            return this;
        }

        public HearingSuccessModuleBuilder WithQuizes(IEnumerable<object> quizes)
        {
            _quizes = quizes;
            return this;
        }

        public HearingSuccessModuleBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public HearingSuccessModuleBuilder WithIndex(int index)
        {
            _index = index;
            return this;
        }

        public HearingSuccessModuleBuilder WithPrefittingFlag(bool isPrefittingModule)
        {
            _isPrefittingModule = isPrefittingModule;
            return this;
        }
        #endregion
    }
}
