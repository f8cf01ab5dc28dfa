/*
 * Collects the items, initial selection, change callback and visibility for a combo-box selection
 * view model through chained With calls, then copies them into a new ComboItemSelectionViewModel
 * in Build. Setters can be called in any order and repeated, and the last value wins. Values never
 * set stay at their defaults: an empty item collection, no selection, no callback and hidden.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using GalneNix.Models;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class ComboItemSelectionViewModelBuilder
    {
        private ObservableCollection<Setting> _items = new ObservableCollection<Setting>();
        private Setting _selected;
        private Action<Setting> _onSelectedProgramChanged;
        private bool _isVisible;

        public ComboItemSelectionViewModelBuilder WithItems(IEnumerable<Setting> items)
        {
            // Copies the sequence into a new ObservableCollection, so later changes to the
            // caller's sequence are not seen; a null sequence makes the constructor throw.
            _items = new ObservableCollection<Setting>(items);
            return this;
        }

        public ComboItemSelectionViewModelBuilder WithSelectedItem(Setting selected)
        {
            _selected = selected;
            return this;
        }

        public ComboItemSelectionViewModel Build()
        {
            return new ComboItemSelectionViewModel
            {
                Items = _items,
                SelectedItem = _selected,
                OnSelectedItemChanged = _onSelectedProgramChanged,
                IsVisible = _isVisible
            };
        }

        public ComboItemSelectionViewModelBuilder WithOnSelectedItemChanged(Action<Setting> onSelectedProgramChanged)
        {
            _onSelectedProgramChanged = onSelectedProgramChanged;
            return this;
        }

        public ComboItemSelectionViewModelBuilder WithVisibility(bool isVisible)
        {
            _isVisible = isVisible;
            return this;
        }
    }
}
