/*
 * Bindable footer holding two button view models. CenteredNotificationViewModel maps the first to
 * a Negative close decision and the second to Positive, and both must be set before a close
 * callback is assigned.
 */
using Telravio.Core.MVVM;

namespace Telravio.Core.Notifications.ViewModels
{
    public class PopupFooterViewModel : PropertyChangedHandlerBase
    {
        PopupFooterButtonViewModel _popupFooterButtonViewModel1;
        PopupFooterButtonViewModel _popupFooterButtonViewModel2;

        public PopupFooterButtonViewModel PopupFooterButtonViewModel1 { get { return _popupFooterButtonViewModel1; } set { SetValue(ref _popupFooterButtonViewModel1, value); } }
        public PopupFooterButtonViewModel PopupFooterButtonViewModel2 { get { return _popupFooterButtonViewModel2; } set { SetValue(ref _popupFooterButtonViewModel2, value); } }

        public PopupFooterViewModel()
        {
        }
    }
}
