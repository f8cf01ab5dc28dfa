/*
 * Builds a PopupFooterViewModel that holds up to two footer button view models, one per slot. Each
 * slot has its own setter, and Build copies both into a new instance.
 */
using Telravio.Core.Notifications.ViewModels;

namespace Telravio.Core.Builder
{
    public class PopupFooterViewModelBuilder
    {
        private PopupFooterButtonViewModel _popupFooterButtonViewModel1;
        private PopupFooterButtonViewModel _popupFooterButtonViewModel2;

        /// <summary>
        /// A slot never set is passed as null, so a footer with only one button leaves the other
        /// slot null. Calling a setter twice keeps only the last button.
        /// </summary>
        public PopupFooterViewModel Build()
        {
            return new PopupFooterViewModel
            {
                PopupFooterButtonViewModel1 = _popupFooterButtonViewModel1,
                PopupFooterButtonViewModel2 = _popupFooterButtonViewModel2
            };
        }

        public PopupFooterViewModelBuilder WithPopupFooterButtonViewModel1(PopupFooterButtonViewModel popupFooterButtonViewModel)
        {
            _popupFooterButtonViewModel1 = popupFooterButtonViewModel;
            return this;
        }
        
        public PopupFooterViewModelBuilder WithPopupFooterButtonViewModel2(PopupFooterButtonViewModel popupFooterButtonViewModel)
        {
            _popupFooterButtonViewModel2 = popupFooterButtonViewModel;
            return this;
        }
    }
}
