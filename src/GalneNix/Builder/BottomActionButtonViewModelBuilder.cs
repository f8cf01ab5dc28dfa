/*
 * Collects BottomActionButtonArgs in a set and, on Build, registers each of them with a new
 * BottomActionButtonViewModel through AddSelection.
 */
using System.Collections.Generic;
using GalneNix.Models;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class BottomActionButtonViewModelBuilder<TActionSelector>
    {
        private BottomActionButtonArgs<TActionSelector> _bottomActionButtonArgs;
        /// <summary>
        /// Being a HashSet, adding args equal to ones already held leaves a single entry, and Build
        /// walks them in the set's enumeration order, which is not a guaranteed insertion order.
        /// </summary>
        private readonly HashSet<BottomActionButtonArgs<TActionSelector>> _selections = new HashSet<BottomActionButtonArgs<TActionSelector>>();

        public BottomActionButtonViewModel<TActionSelector> Build()
        {
            var bottomActionButtonViewModel = new BottomActionButtonViewModel<TActionSelector>();

            foreach (var selection in _selections)
            {
                bottomActionButtonViewModel.AddSelection(selection);
            }

            return bottomActionButtonViewModel;
        }

        public BottomActionButtonViewModelBuilder<TActionSelector> WithSelection(BottomActionButtonArgs<TActionSelector> bottomActionButtonArgs)
        {
            _selections.Add(bottomActionButtonArgs);
            return this;
        }
    }
}
