/*
 * Builds ToolbarArgs from a title and an Action. The value given to WithAction ends up in the
 * Activated property, and an unset title or action stays null.
 */
using System;
using Telravio.Core.Navigation;

namespace Telravio.Core.Builder
{
    public  class ToolbarArgsBuilder
    {
        private string _title;
        private Action _onActivated;

        public ToolbarArgs Build()
        {
            return new ToolbarArgs
            {
                Title = _title,
                Activated = _onActivated,
            };
        }

        public ToolbarArgsBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public ToolbarArgsBuilder WithAction(Action onActivated)
        {
            _onActivated = onActivated;
            return this;
        }



    }
}
