/*
 * Holds bindable text for a two-entry web code control: left and right entry strings plus a
 * description. Each is stored through SetValue under its property name, with no validation or
 * derived state.
 */
namespace GalneNix.ViewModels
{
	public class WebCodeControlViewModel : BaseViewModel
	{
		private string _leftEntryText;

		private string _rightEntryText;

		private string _descriptionText;

		public string LeftEntryText
		{
			get
			{
				return _leftEntryText;
			}
			set
			{
				SetValue(ref _leftEntryText, value, "LeftEntryText");
			}
		}

		public string RightEntryText
		{
			get
			{
				return _rightEntryText;
			}
			set
			{
				SetValue(ref _rightEntryText, value, "RightEntryText");
			}
		}

		public string DescriptionText
		{
			get
			{
				return _descriptionText;
			}
			set
			{
				SetValue(ref _descriptionText, value, "DescriptionText");
			}
		}
	}
}
