/*
 * Builds an InfoButtonSectionViewModel from a title, a growing list of info buttons and two
 * visibility flags. WithInfoButton and WithInfoButtons both append to the same list, so the
 * buttons keep the order of the calls. A section starts hidden, with its title shown.
 */
using System.Collections.Generic;
using GalneNix.ViewModels;
using GalneNix.Views;

namespace GalneNix.Builder
{
    public class InfoButtonSectionViewModelBuilder
    {
        #region Fields

        private string _title;
        /// <summary>
        /// Build hands over this list instance itself, so buttons added after a Build go into the
        /// same list object.
        /// </summary>
        private List<InfoButtonViewModel> _infoButtons = new List<InfoButtonViewModel>();
        private bool _isVisible;
    
        /// <summary>
        /// True by default, unlike _isVisible, so a section shows its title unless told otherwise.
        /// </summary>
        private bool _isTitleVisible = true;
        #endregion

        #region Public Methods

        public InfoButtonSectionViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public InfoButtonSectionViewModelBuilder WithTitleVisibility(bool isTitleVisible)
        {
            _isTitleVisible = isTitleVisible;
            return this;
        }

        public InfoButtonSectionViewModelBuilder WithInfoButtons(IEnumerable<InfoButtonViewModel> infoButtons)
        {
            // AddRange throws ArgumentNullException for a null sequence.
            _infoButtons.AddRange(infoButtons);
            return this;
        }

        public InfoButtonSectionViewModelBuilder WithInfoButton(InfoButtonViewModel infoButtonViewModel)
        {
            _infoButtons.Add(infoButtonViewModel);
            return this;
        }

        public InfoButtonSectionViewModel Build()
        {
            return new InfoButtonSectionViewModel
            {
                SectionTitle = _title,
                InfoButtons = _infoButtons,
                IsVisible = _isVisible,
                IsTitleVisible = _isTitleVisible
            };
        }

        public InfoButtonSectionViewModelBuilder WithVisibility(bool isVisible)
        {
            _isVisible = isVisible;
            return this;
        }
        #endregion
    }
}
