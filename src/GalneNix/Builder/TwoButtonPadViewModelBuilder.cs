/*
 * Collects the first button action, the second button action and an any-button action, and Build
 * passes all three to the TwoButtonPadViewModel constructor.
 */
using System;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class TwoButtonPadViewModelBuilder
    {
        Action _firstCommand;
        Action _secondCommand;
        Action _onAnyPressed;

        public TwoButtonPadViewModelBuilder WithFirstButtonCommand(Action firstAction)
        {
            _firstCommand = firstAction;
            return this;
        }

        public TwoButtonPadViewModelBuilder WithSecondButtonCommand(Action secondAction)
        {
            _secondCommand = secondAction;
            return this;
        }

        public TwoButtonPadViewModelBuilder WithOnAnyButtonPressed(Action onAnyPressed)
        {
            _onAnyPressed = onAnyPressed;
            return this;
        }

        /// <summary>
        /// Any action not set is passed as null; each Build creates a new view model over the same
        /// delegates.
        /// </summary>
        public TwoButtonPadViewModel Build() => new TwoButtonPadViewModel(_firstCommand, _secondCommand, _onAnyPressed);
    }
}
