/*
 * Sets up a ModalViewToolbarViewModel with text and a command for a left and a right button, plus
 * a centred title. Build copies each value onto the new view model: WithTitle feeds TextInCenter,
 * and only the right button takes a command parameter. Values never set are left null.
 */
using System.Windows.Input;

using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class ModalViewToolbarViewModelBuilder
    {
        private string _leftButtonText;
        private ICommand _leftButtonCommand;
        private string _rightButtonText;
        private ICommand _rightButtonCommand;
        private string _title;
        /// <summary>
        /// Typed as object so any value can be handed to RightButtonCommand; the left button has no
        /// matching parameter.
        /// </summary>
        private object _rightButtonCommandParameter;

        public ModalViewToolbarViewModel Build()
        {
            // Each field maps to one property and none is checked, so a button with text but no
            // command is built exactly as given.
            return new ModalViewToolbarViewModel
            {
                LeftButtonText = _leftButtonText,
                LeftButtonCommand = _leftButtonCommand,
                RightButtonText = _rightButtonText,
                RightButtonCommand = _rightButtonCommand,
                RightButtonCommandParameter = _rightButtonCommandParameter,
                TextInCenter = _title
            };
        }

        public ModalViewToolbarViewModelBuilder WithLeftButtonText(string leftButtonText)
        {
            _leftButtonText = leftButtonText;
            return this;
        }

        public ModalViewToolbarViewModelBuilder WithLeftButtonCommand(ICommand leftButtonCommand)
        {
            _leftButtonCommand = leftButtonCommand;
            return this;
        }

        public ModalViewToolbarViewModelBuilder WithRightButtonText(string rightButtonText)
        {
            _rightButtonText = rightButtonText;
            return this;
        }

        public ModalViewToolbarViewModelBuilder WithRightButtonCommand(ICommand rightButtonCommand)
        {
            _rightButtonCommand = rightButtonCommand;
            return this;
        }

        public ModalViewToolbarViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public ModalViewToolbarViewModelBuilder WithRightButtonCommandParameter(object parameter)
        {
            _rightButtonCommandParameter = parameter;
            return this;
        }
    }
}
