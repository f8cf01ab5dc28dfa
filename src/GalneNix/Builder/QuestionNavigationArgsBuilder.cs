/*
 * Assembles QuestionNavigationArgs for moving to a question. The type and selected options go to
 * the constructor, while the navigation mode and the finish callback are set as properties
 * afterwards. Each With method overwrites the previous value, so the last call wins.
 */
using Telravio.Core.Navigation;
using Telravio.Core.Patterns;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using System;

namespace GalneNix.Builder
{
    public class QuestionNavigationArgsBuilder
    {
        private QuestionType _type;
        private QuestionOptions _selectedOptions;
        /// <summary>
        /// Unset, this is the enum's zero value.
        /// </summary>
        private NavigationMode _navigationMode;
        /// <summary>
        /// Held as a Maybe so a caller can pass an absent callback; if
        /// WithOnFinishedQuestionCallback is never called, the field keeps its default value.
        /// </summary>
        private Maybe<Action<QuestionFinishedResult>> _callbackOnQuestionFinished;
        public QuestionNavigationArgs Build()
        {
            return new QuestionNavigationArgs(_type, _selectedOptions)
            {
                NavigationMode = _navigationMode,
                OnFinishedQuestionCallback = _callbackOnQuestionFinished
            };
        }

        public QuestionNavigationArgsBuilder QuestionType(QuestionType type)
        {
            _type = type;
            return this;
        }

        public QuestionNavigationArgsBuilder OptionsSelected(QuestionOptions selectedOptions)
        {
            _selectedOptions = selectedOptions;
            return this;
        }

        public QuestionNavigationArgsBuilder WithNavigationMode(NavigationMode navigationMode)
        {
            _navigationMode = navigationMode;
            return this;
        }

        public QuestionNavigationArgsBuilder WithOnFinishedQuestionCallback (Maybe<Action<QuestionFinishedResult>> callbackOnQuestionFinished)
        {
            _callbackOnQuestionFinished = callbackOnQuestionFinished;
            return this;
        }
    }
}
