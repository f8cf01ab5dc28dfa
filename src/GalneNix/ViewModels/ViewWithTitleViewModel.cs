/*
 * Base view model that adds a bindable Title string, stored via SetValue.
 */
namespace GalneNix.ViewModels
{
	public class ViewWithTitleViewModel : BaseViewModel
	{
		private string _title;

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				SetValue(ref _title, value, "Title");
			}
		}
	}
}
