/*
 * Builds a ButtonSelectionPadViewModel from an ordered list of pad buttons and one callback for
 * any button press. The two string overloads build a ButtonSelectionPadItem and route it through
 * the item overload, so every path appends to the same list in call order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

using GalneNix.Models;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class ProgramSelectionPadViewModelBuilder
    {
        private readonly IList<ButtonSelectionPadItem> _items = new List<ButtonSelectionPadItem>();
        private Action _onAnyButtonPressed;

        public ProgramSelectionPadViewModelBuilder WithOnAnyButtonPressed(Action onAnyButtonPressed)
        {
            _onAnyButtonPressed = onAnyButtonPressed;
            return this;
        }

        public ProgramSelectionPadViewModelBuilder WithButtonSelectionPadItem(string title, ICommand buttonAction)
        {
            var item = new ButtonSelectionPadItemBuilder().WithTitle(title).WithAction(buttonAction).Build();
            WithButtonSelectionPadItem(item);
            return this;
        }

        /// <summary>
        /// Builds an item with a title only and no command.
        /// </summary>
        public ProgramSelectionPadViewModelBuilder WithButtonSelectionPadItem(string title)
        {
            var item = new ButtonSelectionPadItemBuilder().WithTitle(title).Build();
            WithButtonSelectionPadItem(item);
            return this;
        }

        public ProgramSelectionPadViewModelBuilder WithButtonSelectionPadItem(ButtonSelectionPadItem item)
        {
            _items.Add(item);
            return this;
        }

        public ButtonSelectionPadViewModel Build()
        {
            // The builder's own list is passed to Buttons rather than a copy.
            return new ButtonSelectionPadViewModel(_onAnyButtonPressed)
            {
                Buttons = _items
            };
        }
    }
}
