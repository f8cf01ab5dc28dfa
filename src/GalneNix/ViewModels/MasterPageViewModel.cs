using System;
using System.Collections.Generic;
using System.Linq;
using Telravio.Core.MVVM.Services;
using GalneNix.Models;
using GalneNix.Services;
using GalneNix.Views;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// The drawer menu: its entries, the selected entry and the app info shown below them.
    /// Selecting an entry marks it (and only it) as selected and raises
    /// SelectedMasterPageItemChanged; selecting null or the entry already selected does nothing.
    /// The audiologist entry's badge shows the number of unread chat messages.
    /// </summary>
    public class MasterPageViewModel : BaseViewModel
    {
        private readonly IAppInfoService _appInfoService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly IBrandService _brandService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly List<MasterPageItem> _masterPageItems;
        private MasterPageItem _selectedItem;

        public event EventHandler<MasterPageItem> SelectedMasterPageItemChanged;

        public MasterPageViewModel(IEnumerable<MasterPageItem> masterPageItems, IAppInfoService appInfoService,
            ICommandFactoryService commandFactoryService, IBrandService brandService, IJourneyDataService journeyDataService)
        {
            _masterPageItems = masterPageItems != null ? masterPageItems.Where(item => item != null).ToList() : new List<MasterPageItem>();
            _appInfoService = appInfoService;
            _commandFactoryService = commandFactoryService;
            _brandService = brandService;
            _journeyDataService = journeyDataService;

            if (_brandService != null)
            {
                PrimaryAppColor = _brandService.PrimaryAppColor;
            }

            if (_journeyDataService != null)
            {
                _journeyDataService.JourneyDataChanged -= OnJourneyDataChanged;
                _journeyDataService.JourneyDataChanged += OnJourneyDataChanged;
            }
        }

        public IEnumerable<MasterPageItem> MasterPageItems
        {
            get { return _masterPageItems; }
        }

        public MasterPageItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (value == null || !SetValue(ref _selectedItem, value))
                {
                    return;
                }

                foreach (var item in _masterPageItems)
                {
                    item.IsSelected = item == value;
                }

                SelectedMasterPageItemChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Version and backend of the app, shown at the foot of the menu.
        /// </summary>
        public string AppInfoText
        {
            get { return _appInfoService != null ? _appInfoService.Info.ToString() : string.Empty; }
        }

        /// <summary>
        /// Stops following journey changes; call when the menu is thrown away.
        /// </summary>
        public void Detach()
        {
            if (_journeyDataService != null)
            {
                _journeyDataService.JourneyDataChanged -= OnJourneyDataChanged;
            }
        }

        private void OnJourneyDataChanged(object sender, Journey journey)
        {
            if (journey == null)
            {
                return;
            }

            var unreadChatInteractions = journey.UnreadChatInteractions;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var item in _masterPageItems.Where(item => item.ViewModel is AudiologistViewModel))
                {
                    if (item.BadgeBindingContext != null)
                    {
                        item.BadgeBindingContext.BadgeText = unreadChatInteractions > 0 ? unreadChatInteractions.ToString() : null;
                    }
                }
            });
        }
    }
}
