/*
 * Bindable header state for a pop-up, an image source string and a title, both passed through
 * SetValue when assigned.
 */
using Telravio.Core.MVVM;

namespace Telravio.Core.Notifications.ViewModels
{
    public class PopupHeaderViewModel : PropertyChangedHandlerBase
    {
        string _headerImageSource;
        string _title;

        public string HeaderImageSource { get { return _headerImageSource; } set { SetValue(ref _headerImageSource, value); } }
        public string Title { get { return _title; } set { SetValue(ref _title, value); } }

        public PopupHeaderViewModel()
        {
        }
    }
}
