/*
 * Holds one entry of a navigation menu: a title, the view model it stands for, an optional badge,
 * and an icon that swaps between two image sources as the entry is selected or deselected, raising
 * property-change notifications so bound views refresh.
 */
using GalneNix.ViewModels;
using Telravio.Core.MVVM;

namespace GalneNix.Views
{
    public class MasterPageItem : PropertyChangedHandlerBase
    {
        private string _iconSource;
        private bool _isSelected;
        private BadgeViewModel _badgeViewModel;
        public string Title { get; set; }
        public BaseViewModel ViewModel { get; private set; }

        public string IconSource
        {
            get { return _iconSource; }
            set { SetValue(ref _iconSource, value, nameof(IconSource)); }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            // HandleSelectedChanged runs only when SetValue returns true, so assigning the same
            // selection state again leaves the icon untouched.
            set { if (SetValue(ref _isSelected, value, nameof(IsSelected))) HandleSelectedChanged(); }
        }
        public BadgeViewModel BadgeBindingContext
        {
            get { return _badgeViewModel; }
            set { SetValue(ref _badgeViewModel, value, nameof(BadgeBindingContext)); }
        }

        void HandleSelectedChanged()
        {
            // For example, setting IsSelected to true swaps IconSource from UnselectedIconSource
            // to SelectedIconSource, which raises a change notification for IconSource.
            var icon = IsSelected ? SelectedIconSource : UnselectedIconSource;
            IconSource = icon;
        }

        public string UnselectedIconSource { get; set; }
        public string SelectedIconSource { get; set; }


        public MasterPageItem(BaseViewModel viewModel, string imageSource, string selectedImageSource, string itemTitle, BadgeViewModel badgeViewModel) 
        {
            ViewModel = viewModel;
            // The entry starts unselected, so the icon shown first is the unselected image, which
            // is also stored for later swaps.
            IconSource = imageSource;
            UnselectedIconSource = imageSource;
            SelectedIconSource = selectedImageSource;
            BadgeBindingContext = badgeViewModel;
            Title = itemTitle;
        }
    }
}
