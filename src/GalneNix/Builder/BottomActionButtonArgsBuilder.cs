/*
 * Fluent builder for BottomActionButtonArgs, generic over the selector type that identifies a
 * button; each With method stores one value and returns the same builder, and Build hands all of
 * them to the args constructor in the order selector, title, action, visibility, blocking flag.
 */
using System;
using GalneNix.Models;

namespace GalneNix.Builder
{   
    public class BottomActionButtonArgsBuilder<TSelector>
    {
        private string _title;
        private Action _action;
        private TSelector _selector;
        /// <summary>
        /// Both flags default to false, so args built without WithVisibility(true) carry an
        /// invisible button.
        /// </summary>
        private bool _isVisible;
        private bool _isBlockingWhileExecutingCommand;

        public BottomActionButtonArgs<TSelector> Build()
        {
            return new BottomActionButtonArgs<TSelector>(_selector, _title, _action, _isVisible, _isBlockingWhileExecutingCommand);
        }

        public BottomActionButtonArgsBuilder<TSelector> WithSelector(TSelector selector)
        {
            _selector = selector;
            return this;
        }

        public BottomActionButtonArgsBuilder<TSelector> WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public BottomActionButtonArgsBuilder<TSelector> WithAction(Action action)
        {
            _action = action;
            return this;
        }

        public BottomActionButtonArgsBuilder<TSelector> WithVisibility(bool isVisible)
        {
            _isVisible = isVisible;
            return this;
        }

        /// <summary>
        /// The method name differs from the field, but it sets the blocking flag that Build passes
        /// last to the constructor.
        /// </summary>
        public BottomActionButtonArgsBuilder<TSelector> WithDisabledWhileExecutingAction(bool isBlockingWhileExecutingCommand)
        {
            _isBlockingWhileExecutingCommand = isBlockingWhileExecutingCommand;
            return this;
        }
    }
}
