/*
 * Navigation arguments for a question screen: question type, selected options and an optional
 * completion callback wrapped in Maybe, which is the only publicly settable member.
 */
using System;
using Telravio.Core.Navigation;
using Telravio.Core.Patterns;
using GalneNix.Builder;
using GalneNix.Enums;

namespace GalneNix.Models.Navigation
{
    public class QuestionNavigationArgs : BaseNavigationArgs
    {
        public QuestionType QuestionType { get; private set; }

        public QuestionOptions SelectedOptions { get; private set; }

        public Maybe<Action<QuestionFinishedResult>> OnFinishedQuestionCallback { get; set; }

        public QuestionNavigationArgs(QuestionType questionType, QuestionOptions selectedOptions)
        {
            QuestionType = questionType;
            SelectedOptions = selectedOptions;
        }

        /// <summary>
        /// Builds new args through QuestionNavigationArgsBuilder, carrying over only
        /// NavigationMode; the type, the options, the callback and the other base fields come from
        /// the builder's defaults.
        /// </summary>
        public static QuestionNavigationArgs From(BaseNavigationArgs baseNavigationArgs)
        {
            return new QuestionNavigationArgsBuilder()
                .WithNavigationMode(baseNavigationArgs.NavigationMode)
                .Build();
        }
    }
}
