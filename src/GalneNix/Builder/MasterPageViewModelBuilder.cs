/*
 * Configures and creates a MasterPageViewModel. The item list and four services go to its
 * constructor, then Build assigns the initial selected item and subscribes the given listener to
 * SelectedMasterPageItemChanged. Services not supplied reach the constructor as null. The builder
 * holds only references, so the view model receives the same instances that were passed in.
 */
using System;
using System.Collections.Generic;

using Telravio.Core.MVVM.Services;

using GalneNix.Services;
using GalneNix.ViewModels;
using GalneNix.Views;

namespace GalneNix.Builder
{
    public class MasterPageViewModelBuilder
    {
        private IEnumerable<MasterPageItem> _masterPageItems;
        private IAppInfoService _appInfoService;
        private EventHandler<MasterPageItem> _onSelectedItemChangedListener;
        private MasterPageItem _selectedItem;
        private ICommandFactoryService _commandFactoryService;
        private IBrandService _brandService;
        private IJourneyDataService _journeyDataService;

        public MasterPageViewModel Build()
        {
            // Constructor argument order is items, app info, command factory, brand, journey data,
            // which differs from the order in which the fields are declared.
            var builtViewModel = new MasterPageViewModel(_masterPageItems, _appInfoService, _commandFactoryService, _brandService, _journeyDataService);
            // The selection is set before the listener is attached, so anything the SelectedItem
            // setter raises at this point does not reach that listener.
            builtViewModel.SelectedItem = _selectedItem;

            builtViewModel.SelectedMasterPageItemChanged += _onSelectedItemChangedListener;
            return builtViewModel;
        }

        public MasterPageViewModelBuilder WithMasterPageItems(IEnumerable<MasterPageItem> masterPageItems)
        {
            _masterPageItems = masterPageItems;
            return this;
        }

        public MasterPageViewModelBuilder WithAppInfoService(IAppInfoService appInfoService)
        {
            _appInfoService = appInfoService;
            return this;
        }

        public MasterPageViewModelBuilder WithBrandService(IBrandService brandService)
        {
            _brandService = brandService;
            return this;
        }

        public MasterPageViewModelBuilder WithJourneyDataService(IJourneyDataService journeyDataService)
        {
            _journeyDataService = journeyDataService;
            return this;
        }

        public MasterPageViewModelBuilder WithListenerForSelectedItem(EventHandler<MasterPageItem> onSelectedItemChangedListener)
        {
            _onSelectedItemChangedListener = onSelectedItemChangedListener;
            return this;
        }

        public MasterPageViewModelBuilder WithSelectedItem(MasterPageItem selectedItem)
        {
            _selectedItem = selectedItem;
            return this;
        }

        public MasterPageViewModelBuilder WithCommandFactoryService(ICommandFactoryService commandFactoryService)
        {
            _commandFactoryService = commandFactoryService;
            return this;
        }
    }
}
