/*
 * Bindable view model that holds a single description text and passes each new value through
 * SetValue.
 */
using Telravio.Core.MVVM;

namespace Telravio.Core.Notifications.ViewModels
{
    public class DescriptionContentViewModel : PropertyChangedHandlerBase
    {
        string _description;
        public string Description { get { return _description; } set { SetValue(ref _description, value); } }

        public DescriptionContentViewModel()
        {
        }
    }
}
