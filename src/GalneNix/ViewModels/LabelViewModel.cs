/*
 * Holds one bindable text value, written through the base class's SetValue.
 */
namespace GalneNix.ViewModels
{
    public class LabelViewModel : BaseViewModel
    {
        private string _text;

        public string Text
        {
            get { return _text; }
            set { SetValue(ref _text, value); }
        }
    }
}
