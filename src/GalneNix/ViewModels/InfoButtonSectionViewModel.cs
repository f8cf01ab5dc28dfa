/*
 * Holds the bindable state of one section of info buttons: the buttons, a title and two visibility
 * flags, each written through the base class's SetValue. SetInfoButtons replaces the whole button
 * collection; JourneyModuleSectionViewModel calls it after building its module buttons.
 */
using System.Collections.Generic;
using GalneNix.Views;

namespace GalneNix.ViewModels
{
    public class InfoButtonSectionViewModel : BaseViewModel
    {
        private IEnumerable<InfoButtonViewModel> _infoButtons;
        private string _sectionTitle;
        private bool _isVisible;
        private bool _isTitleVisible;

        public IEnumerable<InfoButtonViewModel> InfoButtons
        {
            get { return _infoButtons; }
            set { SetValue(ref _infoButtons, value); }
        }

        public string SectionTitle
        {
            get { return _sectionTitle; }
            set { SetValue(ref _sectionTitle, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetValue(ref _isVisible, value); }
        }

        public bool IsTitleVisible
        {
            get { return _isTitleVisible; }
            set { SetValue(ref _isTitleVisible, value); }
        }

        /// <summary>
        /// Replaces rather than appends, so callers pass the complete set of buttons each time.
        /// </summary>
        public void SetInfoButtons(IEnumerable<InfoButtonViewModel> infoButtons)
        {
            InfoButtons = infoButtons;
        }
    }
}
