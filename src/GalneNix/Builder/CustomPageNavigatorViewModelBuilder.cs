/*
 * Fluent builder for a CustomPageNavigatorViewModel with a left and a right arrow, each described
 * by an image source string, a visibility flag and a command, plus a navigation text. Every setter
 * stores one value and returns the builder, and Build copies them all through an object
 * initializer, so calls may come in any order and a later call for the same value replaces an
 * earlier one.
 */
using System.Windows.Input;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class CustomPageNavigatorViewModelBuilder
    {
        private string _leftArrowSource;
        /// <summary>
        /// Both arrow visibility flags start false, so an arrow is hidden unless
        /// WithLeftArrowVisibility or WithRightArrowVisibility is called with true; a command can
        /// still be set for a hidden arrow.
        /// </summary>
        private bool _leftArrowVisibility;
        private ICommand _leftArrowCommand;
        private string _rightArrowSource;
        private bool _rightArrowVisibility;
        private ICommand _rightArrowCommand;
        private string _navigationText;

        public CustomPageNavigatorViewModel Build()
        {
            return new CustomPageNavigatorViewModel
            {
                LeftArrowCommand = _leftArrowCommand,
                LeftArrowSource = _leftArrowSource,
                LeftArrowVisibility = _leftArrowVisibility,
                RightArrowCommand = _rightArrowCommand,
                RightArrowSource = _rightArrowSource,
                RightArrowVisibility = _rightArrowVisibility,
                NavigationText = _navigationText
            };
        }

        public CustomPageNavigatorViewModelBuilder WithLeftArrowSource(string leftArrowSource)
        {
            _leftArrowSource = leftArrowSource;
            return this;
        }

        public CustomPageNavigatorViewModelBuilder WithLeftArrowVisibility(bool leftArrowVisibility)
        {
            _leftArrowVisibility = leftArrowVisibility;
            return this;
        }

        public CustomPageNavigatorViewModelBuilder WithLeftArrowCommand(ICommand leftArrowCommand)
        {
            _leftArrowCommand = leftArrowCommand;
            return this;
        }

        public CustomPageNavigatorViewModelBuilder WithRightArrowSource(string rightArrowSource)
        {
            _rightArrowSource = rightArrowSource;
            return this;
        }

        public CustomPageNavigatorViewModelBuilder WithRightArrowVisibility(bool rightArrowVisibility)
        {
            _rightArrowVisibility = rightArrowVisibility;
            return this;
        }

        public CustomPageNavigatorViewModelBuilder WithRightArrowCommand(ICommand rightArrowCommand)
        {
            _rightArrowCommand = rightArrowCommand;
            return this;
        }

        /// <summary>
        /// Sets NavigationText, though the method is named for navigator text.
        /// </summary>
        public CustomPageNavigatorViewModelBuilder WithNavigatorText(string text)
        {
            _navigationText = text;
            return this;
        }
    }
}
