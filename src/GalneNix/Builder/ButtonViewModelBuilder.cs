/*
 * Fluent builder that fills a ButtonViewModel's text, command, command parameter and enabled and
 * visible flags through an object initializer in Build.
 */
using System.Windows.Input;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class ButtonViewModelBuilder
    {
        #region fields

        private string _text;
        private ICommand _command;
        private object _parameter;
        /// <summary>
        /// Both flags default to false, so a button built without WithIsEnabled(true) and
        /// WithVisibility(true) comes out disabled and hidden.
        /// </summary>
        private bool _isEnabled;
        private bool _isVisible;
        #endregion

        #region Public Interface

        public ButtonViewModel Build()
        {
            return new ButtonViewModel
            {
                Text = _text,
                Command = _command,
                CommandParameter = _parameter,
                IsEnabled = _isEnabled,
                IsVisible = _isVisible
            };
        }

        public ButtonViewModelBuilder WithText(string text)
        {
            _text = text;
            return this;
        }

        public ButtonViewModelBuilder WithCommand(ICommand command)
        {
            _command = command;
            return this;
        }

        /// <summary>
        /// Stored as the view model's CommandParameter; any object, including null, is accepted.
        /// </summary>
        public ButtonViewModelBuilder WithCommandParameter(object parameter)
        {
            _parameter = parameter;
            return this;
        }

        public ButtonViewModelBuilder WithIsEnabled(bool isEnabled)
        {
            _isEnabled = isEnabled;
            return this;
        }

        public ButtonViewModelBuilder WithVisibility(bool isVisible)
        {
            _isVisible = isVisible;
            return this;
        }

        #endregion
    }
}
