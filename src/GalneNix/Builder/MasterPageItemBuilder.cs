/*
 * Collects the view model, normal and selected image sources, title and badge view model for a
 * MasterPageItem, and passes them to its constructor in Build. Setters may be called in any order,
 * and a later call replaces an earlier value.
 */
using GalneNix.ViewModels;
using GalneNix.Views;

namespace GalneNix.Builder
{
    public class MasterPageItemBuilder
    {
        private BaseViewModel _viewModel;
        private string _imageSource;
        private string _selectedItemImageSource;
        private string _itemTitle;
        /// <summary>
        /// Each builder gets its own default badge view model from BadgeViewModelBuilder, so an
        /// item built without WithBadgeBindingContext still has a badge context. Passing null to
        /// that setter replaces the default with null.
        /// </summary>
        private BadgeViewModel _badgeBindingContext = new BadgeViewModelBuilder().Build();

        public MasterPageItem Build()
        {
            return new MasterPageItem(_viewModel, _imageSource, _selectedItemImageSource, _itemTitle, _badgeBindingContext);
        }

        public MasterPageItemBuilder WithViewModel(BaseViewModel viewModel)
        {
            _viewModel = viewModel;
            return this;
        }

        public MasterPageItemBuilder WithImageSource(string imageSource)
        {
            _imageSource = imageSource;
            return this;
        }

        public MasterPageItemBuilder WithSelectedImageSource(string selectedItemImageSource)
        {
            _selectedItemImageSource = selectedItemImageSource;
            return this;
        }

        public MasterPageItemBuilder WithTitle(string itemTitle)
        {
            _itemTitle = itemTitle;
            return this;
        }

        /// <summary>
        /// Sets a view model to show a red badge on the item
        /// </summary>
        /// <param name="viewModel">The viewmodel to use as BindingContext of the item's badge</param>
        /// <returns>MasterPageItemBuilder</returns>
        public MasterPageItemBuilder WithBadgeBindingContext(BadgeViewModel viewModel)
        {
            _badgeBindingContext = viewModel;
            return this;
        }
    }
}
